/*
 * Extension helpers shared by the battle states for the battle view and its state data. Most of
 * them walk allCombatantsList, look up each combatant's view card in modelToViewCardStateDict, and
 * update icons, bars or selection highlights. They also pick an enemy target for the selected
 * character. They also drive Unity's global Time.timeScale for autoplay and pausing, through a
 * static saved value.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public static class BattleStageViewUtility {

		/// <summary>
		/// Combatants that are null, have no entry in the dictionary, or map to a null card are
		/// skipped, so a partly built roster does not throw.
		/// </summary>
		public static void UpdateAllStatusIcons(this BattleStageViewStateData battleStateData)
		{
			for(int i = 0; i < battleStateData.allCombatantsList.Count ; i++)
			{
				CombatCardState combatant = battleStateData.allCombatantsList[i];
				if(combatant != null && battleStateData.modelToViewCardStateDict.ContainsKey(combatant) )
				{
					BattleStageCharacterOrg viewCard = battleStateData.modelToViewCardStateDict[combatant] ;
					if(viewCard != null)
					{
						viewCard.UpdateStatusIcons();
					}
				}
			}
		}

		/// <summary>
		/// Same guarded walk as UpdateAllStatusIcons, but it refreshes each card's bars instead of
		/// its status icons.
		/// </summary>
		public static void SyncAllHealthBars(this BattleStageViewStateData battleStateData)
		{
			for(int i = 0; i < battleStateData.allCombatantsList.Count ; i++)
			{
				CombatCardState combatant = battleStateData.allCombatantsList[i];
				if(combatant != null && battleStateData.modelToViewCardStateDict.ContainsKey(combatant) )
				{
					BattleStageCharacterOrg viewCard = battleStateData.modelToViewCardStateDict[combatant] ;
					if(viewCard != null)
					{
						viewCard.UpdateBars();
					}
				}
			}
		}

		/// <summary>
		/// First clears the enemy highlight on every mapped card so that at most one target is
		/// highlighted. A non-null target is also remembered in prevSelectedTargetCharacter, which
		/// SelectAnyValidTarget tries first. Passing null clears every highlight and
		/// selectedTargetCharacter but keeps the remembered previous target.
		/// </summary>
		public static void SelectCharacterAsTarget(this BattleStageViewStateData battleStateData, BattleStageCharacterOrg target)
		{
			// we need to hide the current selected enemy if it is not null first
			if(target != null)
			{
				foreach(CombatCardState combatant in battleStateData.allCombatantsList)
				{
					if(combatant != null && battleStateData.modelToViewCardStateDict.ContainsKey(combatant))
					{
						BattleStageCharacterOrg viewCardState = battleStateData.modelToViewCardStateDict[combatant] ;
						if(viewCardState != null)
						{
							viewCardState.SelectAsEnemy(false);
						}
					}
				}
				
				// now we can select the new enemy
				target.SelectAsEnemy(true);
				battleStateData.prevSelectedTargetCharacter = target;
			}
			else
			{
				foreach(CombatCardState combatant in battleStateData.allCombatantsList)
				{
					if(combatant != null && battleStateData.modelToViewCardStateDict.ContainsKey(combatant))
					{
						BattleStageCharacterOrg viewCardState = battleStateData.modelToViewCardStateDict[combatant] ;
						if(viewCardState != null)
						{
							viewCardState.SelectAsEnemy(false);
						}
					}
				}
			}
			battleStateData.selectedTargetCharacter = target;
		}

		
		/// <summary>
		/// Player-side counterpart of SelectCharacterAsTarget: it clears every player highlight and
		/// then highlights target only if it is non-null. selectedCharacter is stored even when
		/// target is null.
		/// </summary>
		public static void SelectCharacter(this BattleStageViewStateData battleStateData, BattleStageCharacterOrg target)
		{
			// we need to hide the current selected character if it is not null first
			foreach(CombatCardState combatant in battleStateData.allCombatantsList)
			{
				if(combatant != null && battleStateData.modelToViewCardStateDict.ContainsKey(combatant))
				{
					BattleStageCharacterOrg viewCardState = battleStateData.modelToViewCardStateDict[combatant] ;
					if(viewCardState != null)
					{
						viewCardState.SelectAsPlayer(false);
					}
				}
			}
			
			// now we can select the new character
			if(target != null)
			{
				target.SelectAsPlayer(true);
			}
			battleStateData.selectedCharacter = target;
		}

		/// <summary>
		/// Returns true when a target ends up selected, trying three options in order. An
		/// enemy-owned selected character keeps its current selection. Otherwise the previous
		/// target is reused if it is still valid, and if not, the first entry of the valid-target
		/// list is used. selectedCharacter must be non-null because it is dereferenced at once.
		/// </summary>
		public static bool SelectAnyValidTarget(this BattleStageView view)
		{
			if(view.battleStateData.selectedCharacter.GetCombatCardState().cardOwner == CombatCardState.CardOwnerTypes.Enemy)
			{	// enemies can just leave the character as selected.
				return true;
			}


			if(view.battleStateData.prevSelectedTargetCharacter != null)
			{
				BattleStageCharacterOrg prevSelChar = view.battleStateData.prevSelectedTargetCharacter;
				if(view.IsCharacterValidTarget(prevSelChar))
				{
					BattleStageViewUtility.SelectCharacterAsTarget(view.battleStateData, prevSelChar);
					return true;
				}
			}

			// let's try and find a valid target in general if we didn't have one selected already. that target has been killed, etc
			List<CombatCardState> validTargets = view.combatManager.GetValidTargetsList(view.battleStateData.selectedCharacter.GetCombatCardState(), SkillAction.Targets.AllEnemies);
			if(validTargets.Count > 0)
			{
				// The dictionary indexer requires the first valid target to have a view card, or
				// the lookup throws KeyNotFoundException.
				BattleStageViewUtility.SelectCharacterAsTarget(view.battleStateData, view.battleStateData.modelToViewCardStateDict[validTargets[0]]);	// first target
				return true;
			}
			return false;	// Could not find any valid targets.
		}

		/// <summary>
		/// A card is valid only if its model appears among the AllEnemies targets of the selected
		/// character, so a killed enemy that has dropped out of that list returns false, and so
		/// does a null card.
		/// </summary>
		public static bool IsCharacterValidTarget(this BattleStageView view, BattleStageCharacterOrg charToSelect)
		{
			List<CombatCardState> validTargets = view.combatManager.GetValidTargetsList(view.battleStateData.selectedCharacter.GetCombatCardState(), SkillAction.Targets.AllEnemies);
			
			if(charToSelect != null && validTargets.Contains(charToSelect.GetCombatCardState())){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Turning autoplay off gives a time scale of 1 once combatHasEnded is set, and
		/// defaultTimeScale while the battle is still running. This is why the end states set
		/// combatHasEnded before calling this with false.
		/// </summary>
		public static void SetAutoPlay(this BattleStageView view, bool autoPlay)
		{
			view.battleStateData.autoplayCombat = autoPlay;
			if(view.battleStateData.autoplayCombat == true)
			{
				view.autoplayButtonLabel.color = Color.white;
				view.autoplayButton.image.sprite = view.autoplayEnabledSprite;
				Time.timeScale = view.autoplayTimeScale;
			}
			else
			{
				view.autoplayButtonLabel.color = Color.gray;
				view.autoplayButton.image.sprite = view.autoplayDisabledSprite;
				if(view.battleStateData.combatHasEnded) {
					Time.timeScale = 1f;
				} else {
					Time.timeScale = view.defaultTimeScale;
				}
			}
		}

		/// <summary>
		/// One value is shared by every caller, so calls must be paired. A second PauseTime before
		/// UnPauseTime records 0, and UnPauseTime would then keep time frozen.
		/// </summary>
		static float prevTimeScale = 1f;
		public static void PauseTime() {
			prevTimeScale = Time.timeScale;
			Time.timeScale = 0f;
		}
		public static void UnPauseTime() {
			Time.timeScale = prevTimeScale;
		}


	}
}
