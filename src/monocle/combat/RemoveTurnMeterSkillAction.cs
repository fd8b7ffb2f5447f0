/*
 * Implements a skill action that lowers each valid, unresisted target's turn meter by a percentage
 * read from the skill's removal curve. AddSkillActionToPool stores that percentage as a negative
 * fraction in one free pool entry per target, and BuildSkillActionString describes it for a given
 * level.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class RemoveTurnMeterSkillAction : SkillAction
    {
		public RemoveTurnMeterSkillAction()
		{
			usedCurveTypes.Add (SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add (SkillCurveUsedTypes.RemoveAmount);
			usedCurveTypes.Add (SkillCurveUsedTypes.Accumulator);
		}
		
        public static string SkillActionName
        {
           get { return "removeTurnMeterSkillAction"; }
        }
        
        public override string GetSkillActionName()
        {
            return SkillActionName;
        }
    
        /// <summary>
        /// Fills proc chance, removal percentage and targets in that order, or returns empty when
        /// the proc chance is zero or less.
        /// </summary>
        override protected string BuildSkillActionString(int skillLevel)
        {
			if (GetProcPctAtSkillLevel(skillLevel) <=0)
			{
				return String.Empty;
			}
			
			string locKey = "kLang_SkillsDesc.RemoveTurnMeterSkillAction";
			List<string> locParams = new List<string>();
			locParams.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			locParams.Add (GetRemovePctAtSkillLevel(skillLevel).ToString ());
			locParams.Add (GetSkillTargetsString ());
			
			string acc = "";
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				acc ="\nTODO - Add RemoveTurnMeterSkillAction accumulator Description";
			}
			return LocalizationManager.GetInstance().GetString(locKey, locParams) + acc;
        }
		
		//Get Removal Percent from current curve
		private float GetRemovePctAtSkillLevel(int level)
		{
			// An empty or "None" curve name gives 0, which makes the stored turn meter change
			// zero.
			if (string.IsNullOrEmpty(removePctLevelUpCurve) || removePctLevelUpCurve.Equals("None"))
			{
				return 0;
			}
			return (float)owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(removePctLevelUpCurve, level);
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

        /// <summary>
        /// Skips targets without valid tags, claims the first free pool entry, and logs an error if
        /// none is free.
        /// </summary>
        override protected void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
        {
            //if target isn't valid skip this target
            if (!DoesTargetHaveValidTags(target))
            {
                return;
            }
            for (int i = 0; i < skillActionResultsPool.Length;i++)
	        {
	            if (!skillActionResultsPool[i].isUsed)
	            {
                    skillActionResultsPool[i].isUsed = true;
					skillActionResultsPool[i].target = target;
					// A resist flags the entry and leaves turnMeterAddPctAmount unset.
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
                        // Converts the percentage to a negative fraction, so a removal percentage
                        // of 30 is stored as -0.3. The accumulator is counted but does not change
                        // the amount.
                        skillActionResultsPool[i].turnMeterAddPctAmount = -GetRemovePctAtSkillLevel(currentSkillLevel) / 100.0f;
					}
                    return;
	            }
	        }
            UnityEngine.Debug.LogError("Failed to find free skillActionResultsPool entry");
        }
   }
}
