/*
 * Fills in and shows a popup for a card that gained a level or an evolution, then reports its
 * closing to a caller. Show keeps the caller's callback and flags the popup as showing to the FTUE
 * service. It then works out each stat's gain as the base value after the change minus the base
 * value before it. Next it fills the carousel item, rating and stat labels, and activates the
 * object. Hide, reached from the OK button or from the mediator on setup, clears the FTUE flag,
 * deactivates the object and runs the stored callback.
 */
using System;
using UnityEngine;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;

namespace jalvabex.prirovex.monocle {
	public class CardLevelUpPopupView : View {
		[SerializeField] CharacterCarouselItem characterCarouselItem = null;
		[SerializeField] TMP_Text characterNameLabel = null;
		[SerializeField] TMP_Text StrengthLabel = null;
		[SerializeField] TMP_Text StrengthIncreaseLabel = null;
		[SerializeField] TMP_Text AgilityLabel = null;
		[SerializeField] TMP_Text AgilityIncreaseLabel = null;
		[SerializeField] TMP_Text WitsLabel = null;
		[SerializeField] TMP_Text WitsIncreaseLabel = null;
		[SerializeField] TMP_Text NewRatingLabel = null;

		[Inject]
		public MonocleAssetsManagementService assetsMgtService{get;set;}

		[Inject]
		public CardDefinitionService cardDefinitionService{get;set;}

		[Inject]
		public PlayerService playerService{get;set;}

		[Inject]
		public FtueManagerService ftueManagerService{get;set;}

		[Inject]
		public EquipmentRulesService equipmentRulesService{get;set;}
		[Inject]
		public CardRulesService cardRulesService{get;set;}

		/// <summary>
		/// Set by each Show and not cleared after use. Every Hide runs whatever callback the last
		/// Show stored.
		/// </summary>
		private Action closedCallback;

		protected override void Awake()
		{
			base.Awake ();
		
       	}
		void Update()
		{
		}

		public virtual void Init()
		{
		}

		/// <summary>
		/// showForTraining picks the mode. True compares two levels at the same evolution level.
		/// False compares two evolution levels at the new level, and then prevLevel is read as the
		/// previous evolution level.
		/// </summary>
		public void Show(bool showForTraining, int prevLevel, CardInfo newCardState, Action callback){
			closedCallback = callback;

			// Set before any label work, so the FTUE service sees the popup as showing even while
			// the popup is being filled.
			ftueManagerService.LevelUpPopupIsShowing(true);

			// Set Card State Information
			CardDefinitionInfo cardDefinition = cardDefinitionService.GetCardDefinition(newCardState.cardID);
			characterNameLabel.text = LocalizationManager.GetInstance().GetString(cardDefinition.GetLocKeyForName());
			// The level comes from the card's XP, not from a stored level. This value is used as
			// "after" in training mode and as the fixed level in evolution mode.
			int newLevel = cardRulesService.GetLevelForXP(newCardState.xp);
			int newEvolutionLevel = newCardState.evoLevel;
            
            CardDefinitionInfo.DerivedPowerStatValue powerStat = new CardDefinitionInfo.DerivedPowerStatValue();
            CardDefinitionInfo.DerivedAgilityStatValue agilityStat = new CardDefinitionInfo.DerivedAgilityStatValue();
            CardDefinitionInfo.DerivedWitsStatValue witsStat = new CardDefinitionInfo.DerivedWitsStatValue();
			int powerStatValueBeforeLevelUp;
			int powerStatValueAfterLevelUp;
			int agilityStatValueBeforeLevelUp;
			int agilityStatValueAfterLevelUp;
			int witsStatValueBeforeLevelUp;
			int witsStatValueAfterLevelUp;
			// Example for training from level 4 to 5 at evo 2: before is GetBaseStatValue(4, 2,
			// stat) and after is GetBaseStatValue(5, 2, stat). If these return 30 and 34, the
			// increase label reads "+4".
			if (showForTraining)
			{
				powerStatValueBeforeLevelUp = cardDefinition.GetBaseStatValue(prevLevel, newCardState.evoLevel, powerStat);
				powerStatValueAfterLevelUp = cardDefinition.GetBaseStatValue(newLevel, newCardState.evoLevel, powerStat);
				agilityStatValueBeforeLevelUp = cardDefinition.GetBaseStatValue(prevLevel, newCardState.evoLevel, agilityStat);
				agilityStatValueAfterLevelUp = cardDefinition.GetBaseStatValue(newLevel, newCardState.evoLevel, agilityStat);
				witsStatValueBeforeLevelUp = cardDefinition.GetBaseStatValue(prevLevel, newCardState.evoLevel, witsStat);
				witsStatValueAfterLevelUp = cardDefinition.GetBaseStatValue(newLevel, newCardState.evoLevel, witsStat);

				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Character_Level_Up);
			}
			else
			{
				// In this branch prevLevel sits in the evolution-level argument. Evolving from evo
				// 1 to 2 at level 10 compares GetBaseStatValue(10, 1, stat) with
				// GetBaseStatValue(10, 2, stat).
				powerStatValueBeforeLevelUp = cardDefinition.GetBaseStatValue(newLevel, prevLevel, powerStat);
				powerStatValueAfterLevelUp = cardDefinition.GetBaseStatValue(newLevel, newEvolutionLevel, powerStat);
				agilityStatValueBeforeLevelUp = cardDefinition.GetBaseStatValue(newLevel, prevLevel, agilityStat);
				agilityStatValueAfterLevelUp = cardDefinition.GetBaseStatValue(newLevel, newEvolutionLevel, agilityStat);
				witsStatValueBeforeLevelUp = cardDefinition.GetBaseStatValue(newLevel, prevLevel, witsStat);
				witsStatValueAfterLevelUp = cardDefinition.GetBaseStatValue(newLevel, newEvolutionLevel, witsStat);

				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Character_Evo_Up);
			}

			// A fresh state object is built from the new card info. It feeds both the carousel
			// item and the rating shown below.
			CardStateInfo curCardState = new CardStateInfo();

			int newLevelForXP = cardRulesService.GetLevelForXP(newCardState.xp);

			// Equipment modifiers are folded into the state, so the rating shown includes gear and
			// not just base stats.
			Dictionary<SkillAction.Stats, float> equipMods = equipmentRulesService.GetStatModifersFromEquipment(newCardState, cardDefinition.equipmentProgressionDefID);
			curCardState.PopulateFromCardInfo(newCardState, cardDefinition, newLevelForXP, equipMods, string.Empty);
			characterCarouselItem.SetCardStateInfo (
				this.assetsMgtService,
				this.cardRulesService,
                this.equipmentRulesService,
                cardDefinition,
				curCardState,
				0,
				false,
				true,
				false
			);

			// Set the new rating
			NewRatingLabel.text =  "NEW RATING: " + MonocleGameConstants.FormatLargeNumber(curCardState.GetRatingWithEquipment());
			// The gain is after minus before, from the branch chosen above. The label prefixes "+"
			// without checking the sign.
			int newPowerValue = (powerStatValueAfterLevelUp - powerStatValueBeforeLevelUp);
			// The evo multiplier arrays are indexed by evoLevel - 1, so evoLevel must be at least
			// 1 and no larger than the array length. At evo 1 the label reads index 0.
			StrengthLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Power") + ": " + cardDefinition.powerEvoMultipliers[newCardState.evoLevel - 1];
			StrengthIncreaseLabel.text = "+" + newPowerValue;

			int newAgilityValue = (agilityStatValueAfterLevelUp - agilityStatValueBeforeLevelUp);
			AgilityLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Agility") + ": " + cardDefinition.agilityEvoMultipliers[newCardState.evoLevel - 1];
			AgilityIncreaseLabel.text = "+" + newAgilityValue;

			int newWitsValue = (witsStatValueAfterLevelUp - witsStatValueBeforeLevelUp);
			WitsLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Wits") + ": " + cardDefinition.witsEvoMultipliers[newCardState.evoLevel - 1];
			WitsIncreaseLabel.text = "+" + newWitsValue;



			// The popup becomes visible only after every label is set.
			gameObject.SetActive(true);
		}
		/// <summary>
		/// Order matters here. The FTUE flag is cleared and the object hidden before the callback
		/// runs, so the callback sees the popup as closed.
		/// </summary>
		public void Hide()
		{
			ftueManagerService.LevelUpPopupIsShowing(false);
			gameObject.SetActive(false);
			if (closedCallback != null) { closedCallback(); }
		}

		public void OnOkButton()
		{
			Hide();

		}
	}
}
