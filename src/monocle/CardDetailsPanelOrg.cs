/*
 * Fills the card details screen for one card from the parent view's card definition, player and
 * rules services. It shows level and XP progress with the train button, the shard count with the
 * find, unlock or promote action, and a two-column stats list. It also hands the same card to the
 * character scroll, skill and main sub-panels. Populate must run first, because it stores the
 * parent view that every other method reads services and signals from. Skill details and equipment
 * slot taps are ignored while ftueManagerService reports a mandatory flow phase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;


namespace jalvabex.prirovex.monocle
{
	public class CardDetailsPanelOrg : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text shardProgressLabel;
		[SerializeField]
		private TMP_Text shardButtonLabel;
		[SerializeField]
		private GameObject unlockOrPromotecostOptionParent;
		[SerializeField]
		private TMP_Text unlockOrPromoteButtonLabel;
		[SerializeField]
		private TMP_Text unlockOrPromoteCostValue;
		[SerializeField]
		public Button shardButton;
		[SerializeField]
		private ButtonBadgeOrg shardButtonBadge;

		[SerializeField]
		public Button trainButton;
		[SerializeField]
		private TMP_Text trainButtonLabel;
		[SerializeField]
		private ButtonBadgeOrg trainButtonBadge;

		[SerializeField]
		private GameObject levelPanel;
		[SerializeField]
		private TMP_Text levelLabel;
		[SerializeField]
		private TMP_Text levelProgressLabel;
		[SerializeField]
		private Image levelProgressFill;

		[SerializeField]
		private TMP_Text cardStatTitlesLabel;
		[SerializeField]
		private TMP_Text cardStatValuesLabel;
		[SerializeField]
		private RectTransform cardStatsLabelRect;
		[SerializeField]
		private RectTransform scrollContent;

		[SerializeField]
		private CollectionCardStarOrg cardStarOrg;
		[SerializeField]
		private CardStatsOrg cardStatsOrg;
		[SerializeField]
		private CharcterScrollPanelOrg charcterScrollPanelOrg;
		[SerializeField]
		private CardSkillDetailsPanelOrg cardSkillDetailsPanelOrg;
		[SerializeField]
		public CardMainPanelOrg cardMainPanelOrg;


		/// <summary>
		/// Both are replaced on every Populate; the stats and shard code check cardStateInfo for
		/// null before reading it.
		/// </summary>
		private CardDefinitionInfo cardDefinitionInfo;
		private CardStateInfo cardStateInfo;

		private CardDetailsView cardDetailsViewParentView;
		/// <summary>
		/// Kept from Populate and passed to the scroll panel so it lists the same filtered set of
		/// cards.
		/// </summary>
		private List<string> currentFilteredCardList = null;

		public void Populate(CardDetailsView parentView, string cardID, List<string> filteredCardList)
		{
			cardDetailsViewParentView = parentView;

			cardDefinitionInfo = cardDetailsViewParentView.cardDefinitionService.GetCardDefinition(cardID);
			cardStatsOrg.gameObject.SetActive(false);
			currentFilteredCardList = filteredCardList;

			int currentNumShards = cardDetailsViewParentView.playerService.GetNumShardsForCard(cardDefinitionInfo.cardDefinitionID);
			int numShardNeeded = cardDetailsViewParentView.playerService.GetNumNeededShardsForCard(cardDefinitionInfo.cardDefinitionID);

			cardStateInfo = cardDetailsViewParentView.playerService.GetCardStateInfo(cardID);
			bool playerHasCard = cardDetailsViewParentView.playerService.PlayerHasCard(cardID);

			// Runs after cardStateInfo is assigned above, since the stats text is built from it.
			CopyStatsToInfoLabel();

			// The params come from the parent view, and only the filtered list is replaced before
			// the scroll panel uses them.
			CharcterScrollPanelOrgParams charcterScrollPanelOrgParams = cardDetailsViewParentView.GetAvailableSelectionParams();
			charcterScrollPanelOrgParams.filteredCardList = currentFilteredCardList;
			charcterScrollPanelOrg.Populate(charcterScrollPanelOrgParams);

			// The skill panel calls GetParentView on this object, so cardDetailsViewParentView
			// must already be assigned, as it is at the top of this method.
			cardSkillDetailsPanelOrg.Populate(this, cardDefinitionInfo, cardStateInfo);
			cardMainPanelOrg.Populate(parentView, cardDefinitionInfo, cardStateInfo);

			if (playerHasCard == true)
			{
				cardStarOrg.SetEvoLevel(cardStateInfo.evoLevel, false);

				levelPanel.SetActive(true);
				cardStarOrg.gameObject.SetActive(true);

				// Level is derived from total XP and clamped to 0 through the max character level,
				// so an XP total beyond the last threshold still shows the max level.
				int levelForXpValue = cardDetailsViewParentView.cardRulesService.GetLevelForXP(cardStateInfo.xp);
				levelForXpValue = Mathf.Clamp(levelForXpValue, 0, cardDetailsViewParentView.playerService.GetMaxCharacterLevel());

				int xpForCurLevel = cardDetailsViewParentView.cardRulesService.GetXPForLevel(levelForXpValue);
				// With level 3 starting at 100 XP, level 4 at 250 and 160 XP held, this shows
				// 60/150 and a 0.4 fill; xpForCurLevelMax is a float so the division is not
				// truncated.
				int xpAtCurLevel = cardStateInfo.xp - xpForCurLevel;
				float xpForCurLevelMax = cardDetailsViewParentView.cardRulesService.GetXPForLevel(levelForXpValue + 1) - xpForCurLevel;

				levelLabel.text = "Level " + levelForXpValue;
				// At max level the progress reads MAX with a full bar and training is disabled.
				if (levelForXpValue >= cardDetailsViewParentView.playerService.GetMaxCharacterLevel())
				{
					levelProgressLabel.text = "MAX";
					levelProgressFill.fillAmount = 1.0f;
					trainButton.interactable = false;
				}
				else
				{
					trainButton.interactable = true;
					levelProgressLabel.text = xpAtCurLevel.ToString() + "/" + xpForCurLevelMax.ToString();
					levelProgressFill.fillAmount = (float)xpAtCurLevel / xpForCurLevelMax;
				}

				trainButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.TrainButton");

				// The badge shows how many levels can be trained now, or 0 when training is not
				// possible.
				if (cardDetailsViewParentView.playerService.CanTrainCard(cardID) == true)
				{
					trainButtonBadge.SetValue(cardDetailsViewParentView.playerService.CountLevelsTrainableForCard(cardID), true);
				}
				else
				{
					trainButtonBadge.SetValue(0, true);
				}
			}
			else
			{
				levelPanel.SetActive(false);
				cardStarOrg.gameObject.SetActive(false);
			}

			// At the top evo level only the shard count is shown, the button is disabled and the
			// cost line is hidden; otherwise the label shows progress toward the needed count.
			if (cardStateInfo != null && cardStateInfo.evoLevel >= cardDetailsViewParentView.cardRulesService.GetMaxEvoLevel())
			{
				shardButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.MaxShards");
				shardButtonBadge.SetValue(0, true);

				shardProgressLabel.text = currentNumShards.ToString();
				shardButton.interactable = false;

				shardButtonLabel.enabled = true;
				unlockOrPromotecostOptionParent.SetActive(false);
			}
			else
			{
				shardButton.interactable = true;

				shardProgressLabel.text = currentNumShards.ToString() + "/" + numShardNeeded.ToString();

				bool playerCanEvolve = false;

				// Once enough shards are held the label gives way to a cost line: promoting an
				// owned card costs the gold for its current evo level, unlocking costs the unlock
				// price, and the badge shows 1 only if the player's gold covers that cost.
				if (currentNumShards >= numShardNeeded)
				{
					unlockOrPromotecostOptionParent.SetActive(true);
					shardButtonLabel.enabled = false;

					if (playerHasCard == true)
					{
						unlockOrPromoteButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.PromoteButton");

						unlockOrPromoteCostValue.text = MonocleGameConstants.FormatLargeNumberWithUnits(cardDetailsViewParentView.cardRulesService.GetGoldCostToEvo(cardStateInfo.evoLevel));
						playerCanEvolve = cardDetailsViewParentView.playerService.GetGold() >= cardDetailsViewParentView.cardRulesService.GetGoldCostToEvo(cardStateInfo.evoLevel);
					}
					else
					{
						unlockOrPromoteButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.UnlockButton");

						unlockOrPromoteCostValue.text = MonocleGameConstants.FormatLargeNumberWithUnits(cardDetailsViewParentView.cardRulesService.GetGoldCostToUnlock());
						playerCanEvolve = cardDetailsViewParentView.playerService.GetGold() >= cardDetailsViewParentView.cardRulesService.GetGoldCostToUnlock();
					}

					shardButtonBadge.SetValue(playerCanEvolve ? 1 : 0, true);
				}
				else
				{
					// Short of shards, the button offers finding more and the badge is cleared.
					unlockOrPromotecostOptionParent.SetActive(false);
					shardButtonLabel.enabled = true;
					shardButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.FindButton");
					shardButtonBadge.SetValue(0, true);
				}
			}
		}

		public CardDetailsView GetParentView()
		{
			return cardDetailsViewParentView;
		}

		/// <summary>
		/// Builds two parallel labels with one line per stat in each, so titles and values line up
		/// row by row; with no card state both stay empty.
		/// </summary>
		private void CopyStatsToInfoLabel()
		{
			cardStatTitlesLabel.text = string.Empty;
			cardStatValuesLabel.text = string.Empty;

			if (cardStateInfo != null)
			{
                cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Power") + ":\n";
                cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetPowerWithEquipmentAndOngoingEffects()) + "\n";

                cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Agility") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetAgilityWithEquipmentAndOngoingEffects()) + "\n";

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Wits") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetWitsWithEquipmentAndOngoingEffects()) + "\n";

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Speed") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpeedWithEquipmentAndOngoingEffects()) + "\n"; ;

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.MaxHealth") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetMaxHealthWithEquipmentAndOngoingEffects()) + "\n";

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.NormAttack") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetNormalAttackWithEquipmentAndOngoingEffects()) + "\n";

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.NormDefense") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetNormalDefenseWithEquipmentAndOngoingEffects()) + "\n";

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.NormEvasion") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetNormalEvasionValueWithEquipmentAndOngoingEffects()) + "\n";

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.SpecAttack") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpecialAttackWithEquipmentAndOngoingEffects()) + "\n";

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.SpecDefense") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpecialDefenseWithEquipmentAndOngoingEffects()) + "\n";

				cardStatTitlesLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.SpecEvasion") + ":\n";
				cardStatValuesLabel.text += MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpecialEvasionValueWithEquipmentAndOngoingEffects()) + "\n";
			}

			// Invoke finds ResizeStatsContent by its name string, so renaming that method stops
			// the resize without a compile error; the 0.1 s delay reads the label height a moment
			// after the text changes rather than in the same frame.
			Invoke("ResizeStatsContent", 0.1f);
		}

		private void ResizeStatsContent()
		{
			// Only the height is copied from the stats label; the width delta is set to 0.
			scrollContent.sizeDelta = new Vector2(0, cardStatsLabelRect.sizeDelta.y);
		}

		public void SelectInitialCard(string cardDefitionId)
		{
			charcterScrollPanelOrg.SelectInitialCard(cardDefitionId);
		}

		public void OnStatsButton()
		{
			// Uses the state and definition from the last Populate; the stats object was hidden at
			// the start of Populate.
			cardStatsOrg.Show(cardStateInfo, cardDefinitionInfo);
		}

		public void DisplaySkillDetails(SkillDefinitionInfo sdi)
		{
			// Called from the skill panel's buttons; outside the mandatory flow it asks the parent
			// view to open the skill upgrade view for this card.
			if (cardDetailsViewParentView.ftueManagerService.IsInMandatoryFlowPhase())
				return;

			cardDetailsViewParentView.showSkillUpgradeViewSignal.Dispatch(sdi, cardStateInfo);
		}

		public void OnApplyEquipmentButton(int slotIndex)
		{
			if (cardDetailsViewParentView.ftueManagerService.IsInMandatoryFlowPhase())
				return;

			Debug.Log("OnApplyEquipmentButton:" + slotIndex);

			// The item for a slot depends on the card's equipment progression and current
			// equipment level, so the same slot index maps to different equipment as that level
			// rises.
			string equipmentProgressionId = cardStateInfo.GetEquipmentProgressionID();
			string equipmentId = cardDetailsViewParentView.equipmentRulesService.GetEquipmentID(equipmentProgressionId, cardStateInfo.GetEquipmentLevel(), slotIndex);
			EquipmentDefinition equipmentDefinition = cardDetailsViewParentView.equipmentRulesService.GetEquipmentDefinition(equipmentId);

			// The requirement is checked against cardStateInfo.level, not the XP-derived level
			// shown in the level panel.
			if (cardStateInfo.level >= equipmentDefinition.requiredLevel)
			{
				EquipmentDetailsViewParams viewParams = new EquipmentDetailsViewParams();
				viewParams.currentCharacter = cardStateInfo;
				viewParams.equipment = equipmentId;
				viewParams.slotIndex = slotIndex;

				cardDetailsViewParentView.showEquipmentDetailsViewSignal.Dispatch(viewParams);
				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			}
			else
			{
				// Below the required level, a one-button popup passes the needed level as the
				// description's only argument and the error sound plays.
				var p1ci = new Panel1ChoiceInfo();
				p1ci.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				p1ci.titleText = LocalizationManager.GetInstance().GetString("kLang_CardDetails.EquipmentReqLevelTitle");
				List<string> args = new List<string>();
				args.Add(equipmentDefinition.requiredLevel.ToString());
				p1ci.descriptionText = LocalizationManager.GetInstance().GetString("kLang_CardDetails.EquipmentReqLevelDesc", args);

				cardDetailsViewParentView.showPopup1Signal.Dispatch(p1ci);
				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
			}
		}

		public void OnIncreaseEquipmentLevelButton()
		{
			Debug.Log("OnIncreaseEquipmentLevelButton");

			// The increase is requested through the signal; the callback shows the level-up popup
			// once it reports back with the updated card.
			IncreaseEquipmentLevelOnCardParams incParams = new IncreaseEquipmentLevelOnCardParams();
			incParams.cardDefID = cardDefinitionInfo.cardDefinitionID;
			incParams.callback = OnIncreaseEquipmentLevelComplete;

			cardDetailsViewParentView.increaseEquipmentLevelOnCardSignal.Dispatch(incParams);
		}

		/// <summary>
		/// Receives the updated card from the level increase and forwards it to the level-up popup
		/// signal.
		/// </summary>
		public void OnIncreaseEquipmentLevelComplete(CardInfo trainedCard)
		{
			Debug.Log("UnlockOrEvolveACardComplete");

			cardDetailsViewParentView.showCardEquipmentLevelUpPopupViewSignal.Dispatch(trainedCard);
		}
	}
}
