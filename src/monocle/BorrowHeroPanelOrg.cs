/*
 * Builds and runs a panel that lists the heroes a player may borrow for a mission. PopulateAndShow
 * is the entry point. It stores the parent squad view, selection callback and parameters, clears
 * old rows, then asks the server for borrowable cards. In the response it builds one row per card,
 * sorted by borrow type. A join-guild row or a reset-purchase row comes first when that applies.
 * Choosing a row passes the card to the stored callback and hides the panel. The guild-reset
 * purchase, its failure popup and the gem store each call PopulateAndShow again with the saved
 * parameters, so those paths need PopulateAndShow to have run first.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	public class BorrowHeroPanelOrg : MonoBehaviour
	{
		[SerializeField] Transform contentParent;
		[SerializeField] BorrowHeroInfoPanelOrg borrowHeroPanelPrefab;
		[SerializeField] TMP_Text instructionsLabel;

		/// <summary>
		/// These three fields are assigned only in PopulateAndShow; until then they are null, and
		/// every handler here that reaches parentSquadSelectionView would throw.
		/// </summary>
		SquadSelectionView parentSquadSelectionView;
		BorrowCardViewParams previousSignalParams;
		Action<BorrowCardInfo> cardSelectedCallback;

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnBuyGuildRefreshButton()
		{
			// Each cost entry is checked separately. If the player lacks any one currency,
			// canAfford becomes false. resetGemCost takes the quantity of the entry whose currency
			// is "Gem" (the last such entry if repeated), or stays 0. Example: a cost of Gem:50
			// with 30 gems owned gives canAfford false and resetGemCost 50.
			var guildResetCost = parentSquadSelectionView.cardRulesService.GetGemCostToResetGuildBorrow();
			bool canAfford = true;
			string costString = string.Empty;
			int resetGemCost = 0;

			for (int i = 0; i < guildResetCost.Count; i++)
			{
				if (i > 0)
				{
					costString += "\n";
				}
				costString += guildResetCost[i].currency + ":" + guildResetCost[i].quantity;
				if (!parentSquadSelectionView.playerService.HasInventoryItem(
					amount: guildResetCost[i].quantity, 
					itemString: guildResetCost[i].currency))
				{
					canAfford = false;
				}

				if (guildResetCost[i].currency.Equals("Gem"))
				{
					resetGemCost = guildResetCost[i].quantity;
				}
			}

			// When unaffordable, the popup's second button opens the gem store instead of buying.
			// Its description is still filled with the gem cost.
			if (!canAfford)
			{
				var choiceInfo = new Panel2ChoiceInfo();
				choiceInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfGuildBorrowsTitle");
				var parameters = new List<string>();
				parameters.Add(resetGemCost.ToString());
				choiceInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfGuildBorrows", parameters);
				choiceInfo.option2ButtonCallback = GoToGemStore;
				choiceInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Store");
				parentSquadSelectionView.showPopup2Signal.Dispatch(choiceInfo);
			}
			else
			{
				var choiceInfo = new Panel2ChoiceInfo();
				choiceInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.RunOutOfGuildBorrowsTitle");
				var parameters = new List<string>();
				parameters.Add(resetGemCost.ToString());
				choiceInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.RunOutOfGuildBorrows", parameters);
				choiceInfo.option2ButtonCallback = OnBuyResetConfirm;
				// Only the first cost entry is shown on the confirm button, even when the loop
				// above found several.
				choiceInfo.option2ButtonCost = guildResetCost[0];
				parentSquadSelectionView.showPopup2Signal.Dispatch(choiceInfo);
			}

		}

		public void OnBuyResetConfirm()
		{
			var resetInfo = new ResetGuildBorrowCountParams();
			// The reset request always names gems as the currency, whatever the rules service
			// returned.
			resetInfo.currencyType = CostOptionInfo.CostType.Gem.ToString();
			resetInfo.successCallback = OnBuyResetComplete;
			resetInfo.failureCallback = OnBuyResetFailure;
			parentSquadSelectionView.resetGuildBorrowCountSignal.Dispatch(resetInfo);
		}

		/// <summary>
		/// errorCode is compared directly, so a null code throws here.
		/// </summary>
		public void OnBuyResetFailure(string errorCode)
		{
			var panel1 = new Panel1ChoiceInfo();
			panel1.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			panel1.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
			// Three known codes each set a description. Any other code leaves descriptionText at
			// whatever Panel1ChoiceInfo starts with.
			if (errorCode.Equals("ERR_NO_GUILD"))
			{
				panel1.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.NoLongerInGuild");
			}
			if (errorCode.Equals("ERR_NO_GUILDMATE"))
			{
				panel1.descriptionText = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.RunOutOfGuildBorrowsError_ERR_NO_GUILDMATE");
			}
			if (errorCode.Equals("ERR_BORROW_OPTIONS_AVAILABLE"))
			{
				panel1.descriptionText = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.RunOutOfGuildBorrowsError_ERR_BORROW_OPTIONS_AVAILABLE");
			}
			parentSquadSelectionView.showPopup1Signal.Dispatch(panel1);
			// The list is reloaded after the error popup so the rows match the server's current
			// borrow state.
			this.PopulateAndShow(this.previousSignalParams);
		}

		public void OnBuyResetComplete()
		{
			this.PopulateAndShow(this.previousSignalParams);
		}

		public void GoToGemStore()
		{
			// OnStoreClosed is passed as the close callback so the list reloads after a possible
			// gem purchase.
			StoreViewParams store = new StoreViewParams(false, OnStoreClosed, string.Empty);
			parentSquadSelectionView.showStoreSignal.Dispatch(store);
		}

		public void OnStoreClosed()
		{
			this.PopulateAndShow(this.previousSignalParams);
		}

		public void PopulateAndShow(BorrowCardViewParams signalParams)
		{
			gameObject.SetActive(true);
			instructionsLabel.text = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.Instructions");

			parentSquadSelectionView = signalParams.parentSquadSelectionView;
			cardSelectedCallback = signalParams.callback;
			previousSignalParams = signalParams;
			// Unity defers Destroy until later in the frame, so child indices stay valid while
			// this loop runs over the captured count.
			int childCount = contentParent.transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				Destroy(contentParent.transform.GetChild(i).gameObject);
			}

			MissionDefinitionInfo mdi = parentSquadSelectionView.campaignsService.GetMissionInfo(signalParams.missionId);
			SectorDefinitionInfo sdi = parentSquadSelectionView.campaignsService.GetSectorInfo(mdi.sectorID);

			// The sync popup is shown before the request, and both the success and failure
			// callbacks dismiss it.
			parentSquadSelectionView.showServerSyncPopupSignal.Dispatch(true);

			parentSquadSelectionView.serverService.GetServerManager().BorrowCard(signalParams.missionId, (response) =>
			{
				parentSquadSelectionView.showServerSyncPopupSignal.Dispatch(false);

				// A player with no guild gets a join-guild row. Borrowable cards from the response
				// are still added after it.
				if (parentSquadSelectionView.playerService.GetPlayerGuildInfo() == null)
				{
					BorrowHeroInfoPanelOrg heroPanel = Instantiate(borrowHeroPanelPrefab, contentParent.transform);
					heroPanel.transform.localScale = Vector3.one;
					heroPanel.joinGuildPanel.gameObject.SetActive(true);
					heroPanel.joinGuildText.text = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.NotInGuild");
					heroPanel.canBorrowPanel.SetActive(false);
					heroPanel.buyGuildResetPanel.SetActive(false);
					heroPanel.guildHeroHighlight.gameObject.SetActive(false);
					heroPanel.joinGuildButtonText.text = LocalizationManager.GetInstance().GetString("kLang_Button.JoinGuild");
					heroPanel.joinGuildButton.onClick.AddListener(() => { OnJoinGuildButton(); });
				}
				else if (response.canBuyGuildBorrowCountReset)
				{
					// This row offers the guild reset with the reset hour, and it hides the
					// player-name label the prefab may show.
					BorrowHeroInfoPanelOrg heroPanel = Instantiate(borrowHeroPanelPrefab, contentParent.transform);
					heroPanel.transform.localScale = Vector3.one;
					heroPanel.ShowGuildResetPanel(
						ts: parentSquadSelectionView.timeService,
						resetHour: parentSquadSelectionView.cardRulesService.GetBorrowGuildResetHour());
					heroPanel.buyGuildRefreshButton.onClick.AddListener(OnBuyGuildRefreshButton);
					heroPanel.guildPlayerNameLabel.gameObject.SetActive(false);
				}

				// Rows are ordered by the numeric order of the BorrowCardType enum, so cards of
				// the same type appear together.
				response.borrowables.Sort(
					comparison: delegate (BorrowCardInfo x, BorrowCardInfo y)
					{
						return x.borrowCardType.CompareTo(y.borrowCardType);
					});

				foreach (var borrowedCard in response.borrowables)
				{
					CardInfo celmamaCardInfo = borrowedCard.card;
					CardDefinitionInfo celmamaCardDefinition = parentSquadSelectionView.cardDefinitionService.GetCardDefinition(celmamaCardInfo.cardID);

					BorrowHeroInfoPanelOrg heroPanel = Instantiate(borrowHeroPanelPrefab, contentParent.transform);
					heroPanel.transform.localScale = Vector3.one;
					heroPanel.joinGuildPanel.gameObject.SetActive(false);
					heroPanel.canBorrowPanel.SetActive(true);
					heroPanel.buyGuildResetPanel.SetActive(false);

					heroPanel.borrowRewardLabel.text = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.RewardText");
					double rewardMultiplier = parentSquadSelectionView.cardRulesService.GetBorrowRewardMultiplierForType(borrowedCard.borrowCardType.ToString());
					// The reward is the sector's base quantity times the type's multiplier,
					// truncated by the int cast. Example: base 25 times 1.5 gives 37.5, shown as
					// 37.
					int rewardValue = (int)(sdi.baseBorrowRewardQuantity * rewardMultiplier);

					// FEATURED lights both highlights. GUILDMATE lights the guild highlight and
					// shows the lending player's name. Any other type lights neither.
					switch (borrowedCard.borrowCardType)
					{
						case BorrowCardType.FEATURED:
							heroPanel.featuredHeroHighlight.gameObject.SetActive(true);
							heroPanel.guildHeroHighlight.gameObject.SetActive(true);
							break;
						case BorrowCardType.GUILDMATE:
							heroPanel.featuredHeroHighlight.gameObject.SetActive(false);
							heroPanel.guildHeroHighlight.gameObject.SetActive(true);
							heroPanel.guildPlayerNameLabel.gameObject.SetActive(true);
                            if (borrowedCard.player != null)
                            {
								heroPanel.guildPlayerNameLabel.SetText(borrowedCard.player.name);
							} else
                            {
								// This literal text is shown when a guildmate card arrives without
								// player data.
								heroPanel.guildPlayerNameLabel.SetText("INVALID PLAYER");
                            }
							break;
						default:
							heroPanel.featuredHeroHighlight.gameObject.SetActive(false);
							heroPanel.guildHeroHighlight.gameObject.SetActive(false);
							break;
					}
					heroPanel.borrowRewardValueLabel.text = rewardValue.ToString();


					// The mission's set tags are passed to the card view with the definition and
					// instance data.
					SetDefinition setDef = parentSquadSelectionView.setRulesService.GetSetDefinition(mdi.missionSetPiece);

					// Hero Card
					heroPanel.borrowHeroCharacterPanelOrg.SetCardInfo(
							parentSquadSelectionView.assetsMgtService,
							parentSquadSelectionView.cardRulesService,
							parentSquadSelectionView.equipmentRulesService,
							celmamaCardDefinition,
							celmamaCardInfo,
							setDef.tags);

					// Select Button
					heroPanel.selectButton.onClick.AddListener(() => { OnHeroSelected(borrowedCard); });

					// The loop keeps the last skill typed Leader. The label shows that skill's
					// localized name, or stays empty when the card has no leader skill.
					SkillDefinitionInfo leaderSkill = null;
					for (int i = 0; i < celmamaCardDefinition.skillsList.Count; i++)
					{
						if (celmamaCardDefinition.skillsList[i].skillType.Equals(Skill.SkillTypes.Leader.ToString()))
						{
							leaderSkill = celmamaCardDefinition.skillsList[i];
						}
					}
					string descriptionString = string.Empty;
					if (leaderSkill != null)
                    {
						descriptionString = LocalizationManager.GetInstance().GetString(leaderSkill.GetLocKeyForSkillName());
					}
					heroPanel.skillDescriptionLabel.text = descriptionString;
				}
			},
			(httpError, errorResponse) =>
			{
				// On failure the old rows are already destroyed, so the panel stays open with only
				// the instructions label.
				Debug.LogError("BorrowHeroView BorrowHero Failed");
				parentSquadSelectionView.showServerSyncPopupSignal.Dispatch(false);
			});

			// The FTUE trigger fires right after the request is sent, before any server response
			// arrives.
			parentSquadSelectionView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.BorrowHeroViewEntered);
		}

		public void OnHeroSelected(BorrowCardInfo card)
		{
			// The caller's callback runs before the panel hides; selecting a card does not reload
			// the list.
			this.cardSelectedCallback(card);
			Hide();
		}

		public void OnJoinGuildButton()
		{
			// Players at or above the guild minimum level go to the guild view. Others get a popup
			// naming the required level.
			if (parentSquadSelectionView.playerService.GetPlayerLevel() >= parentSquadSelectionView.guildRulesService.GetMinPlayerLevel())
			{
				parentSquadSelectionView.showGuildViewSignal.Dispatch(null);
				Hide();
			}
			else
			{
				var panel1 = new Panel1ChoiceInfo();
				panel1.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				panel1.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.NotHighEnoughLevelTitle");
				panel1.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.NotHighEnoughLevelBody", new List<string>() { parentSquadSelectionView.guildRulesService.GetMinPlayerLevel().ToString() });
				parentSquadSelectionView.showPopup1Signal.Dispatch(panel1);
			}
			
			// The navigation telemetry event is logged on both branches, whether or not the guild
			// view opened.
			parentSquadSelectionView.telemetryService.LogLoadingEventStart("UINavigationEvent", "BorrowHeroJoinGuildButton");
		}
	}
}
