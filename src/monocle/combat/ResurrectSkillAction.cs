/*
 * Implements a skill action that brings a dead target back with a share of its maximum health.
 * DoesAliveStateMatch matches only when the skill user is not alive. AddSkillActionToPool refuses
 * living targets, then records a resurrect heal amount in one free pool entry per valid,
 * unresisted target. The amount is the healing percentage curve applied to max health, reduced by
 * the target's current health.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class ResurrectSkillAction : SkillAction
    {
		#region Unique members
		
        public ResurrectSkillAction()
		{
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.HealPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
        }
        public static string SkillActionName
        {
           get { return "resurrectSkillAction"; }
        }
        
        public override string GetSkillActionName()
        {
            return SkillActionName;
        }
		#endregion
        /// <summary>
        /// Returns empty when the proc chance is zero or less; otherwise fills proc chance, targets
        /// and heal percentage, in that order.
        /// </summary>
        override protected string BuildSkillActionString(int skillLevel)
        {
			if (GetProcPctAtSkillLevel(skillLevel) <=0)
			{
				return String.Empty;
			}
			
			string locKey = "kLang_SkillsDesc.ResurrectSkillAction";
			List<string> locParams = new List<string>();
			locParams.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			locParams.Add (GetSkillTargetsString ());
			locParams.Add (GetHealPctAtSkillLevel(skillLevel).ToString());
			
			string acc = "";
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				acc ="\nTODO - Add ResurrectSkillAction accumulator Description";
			}
			return LocalizationManager.GetInstance().GetString(locKey, locParams) + acc;
        }

		#region private methods

		/// <summary>
		/// An empty or "None" curve name yields 0, which makes the resurrect amount equal to minus
		/// the target's current health.
		/// </summary>
		private double GetHealPctAtSkillLevel (int level)
		{
			if (string.IsNullOrEmpty (healPctLevelUpCurve) || healPctLevelUpCurve.Equals ("None")) {
				return 0;
			}
			return owningSkill.GetCardDefinitionService ().GetCurveValueForSkillLevel (healPctLevelUpCurve, level);
		}
		#endregion
		
		/// <summary>
		/// The match depends only on the skill user's state, not on any target.
		/// </summary>
		public override bool DoesAliveStateMatch(CombatCardState skillUser)
		{
			return !skillUser.IsAlive ();
		}
		
		public override void CopyWrapperDataToSkillActionDefinitionInfo ()
		{
			base.CopyWrapperDataToSkillActionDefinitionInfo ();
			skillActionDefinitionInfo.skillActionName = GetSkillActionName();
		}
		
		public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
		}

        override protected void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
        {
			//Resurrect only works on dead targets
			if (target.IsAlive())
			{
				// The error goes to both the Unity log and the combat log only when combat log
				// strings are on; otherwise the living target is skipped silently.
				if (combatManager.UseCombatLogString())
				{
					UnityEngine.Debug.LogError("ResurrectSkillAction: Can't revive a living target");
					combatManager.AddToCombatLog("ERROR: ResurrectSkillAction: Can't revive a living target");
					combatManager.LogCombatants();
				}
				return;
			}
			//if target isn't valid skip this target
			if (!DoesTargetHaveValidTags (target)) {
				return;
			}
            for (int i = 0; i < skillActionResultsPool.Length;i++)
	        {
	            if (!skillActionResultsPool[i].isUsed)
	            {
                    skillActionResultsPool[i].isUsed = true;
					skillActionResultsPool [i].target = target;
					
					// A resist flags the entry and leaves resurrectHealAmount unset.
					if (IsSkillActionResisted(skillUser, target))
					{
						skillActionResultsPool[i].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
					}
					else
                    {
                        if (trackSuccessesForAccumulator)
                        {
                            owningSkill.AddToAccumulatorValue(1);
                        }
						
						//Calculate resurrect value when targeted
						double mySkillHealPct = GetHealPctAtSkillLevel (currentSkillLevel) / 100.0;
						double myDeadCharacterMaxHealth = target.GetMaxHealth ();
						//Heal for % of max health, minus the current health that is awarded on death
						double myHealAmount = (mySkillHealPct * myDeadCharacterMaxHealth);
						// For example, a heal percentage of 50 on 1000 max health with 1 current
						// health gives 500 - 1 = 499. The product is truncated before the
						// subtraction.
						int myCalcHealAmount = - target.GetIntHealth() + (int)myHealAmount;
						skillActionResultsPool[i].resurrectHealAmount = myCalcHealAmount;

                    }
	                return;
	            }
	        }
            UnityEngine.Debug.LogError("Failed to find free skillActionResultsPool entry");
        }
   }
}
