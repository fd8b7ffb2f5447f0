/*
 * Implements a damage skill action that also heals its user by a percentage of the damage it
 * deals. It extends DamageSkillAction and reads heal, proc, derived stat, duration and accumulator
 * curves by name through the owning skill's card definition service. At resolution,
 * AddSkillActionToPool computes damage for one target and claims a free pool entry for the damage
 * or damage-over-time result. It then claims a second entry that heals the skill user, so each
 * valid target uses two pool entries. BuildSkillActionString produces the localized description
 * for a given skill level.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
    public class LeechSkillAction : DamageSkillAction
    {
        /// <summary>
        /// Lists the curve kinds this action reads; the getters below fall back to zero when a
        /// curve name is empty or "None".
        /// </summary>
        public LeechSkillAction()
        {
            usedCurveTypes.Add(SkillCurveUsedTypes.HealPct);
            usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
            usedCurveTypes.Add(SkillCurveUsedTypes.DerivedStat);
            usedCurveTypes.Add(SkillCurveUsedTypes.Duration);
            usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
        }

        public static string SkillActionName
        {
           get { return "leechSkillAction"; }
        }
        
        public override string GetSkillActionName()
        {
            return SkillActionName;
        }

        public override bool ResistanceCanBlockProc()
        {
            return true;
        }
        /// <summary>
        /// Returns an empty string when the proc chance at this level is zero or negative, so the
        /// action adds nothing to the skill description. The placeholders are filled in order: proc
        /// chance, targets, derived stat percent, derived stat type name, heal percent.
        /// </summary>
        override protected string BuildSkillActionString(int skillLevel)
        {
            if (GetProcPctAtSkillLevel(skillLevel) <=0)
            {
                return String.Empty;
            }
        
            string locKey = "kLang_SkillsDesc.LeechSkillAction";
            List<string> locParams = new List<string>();
            locParams.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
            locParams.Add(GetSkillTargetsString());
            locParams.Add(GetDerivedStatPctAtSkillLevel(skillLevel).ToString());
            locParams.Add(derivedStatType.ToString());
			locParams.Add (GetHealPctAtSkillLevel(skillLevel).ToString());
            
            string acc = "";
            if (accumulatorType != AccumulatorTypes.Unused)
            {
                acc ="\nTODO - Add LeechSkillAction accumulator Description";
            }
            return LocalizationManager.GetInstance().GetString(locKey, locParams) + acc;
        }
        /// <summary>
        /// Reads the heal percentage curve at the given level; an empty or "None" curve name yields
        /// 0, which makes CalculateHealAmount return 0.
        /// </summary>
        private double GetHealPctAtSkillLevel(int level)
        {
            if (string.IsNullOrEmpty(healPctLevelUpCurve) || healPctLevelUpCurve.Equals("None"))
            {
                return 0;
            }
            return owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(healPctLevelUpCurve, level);
        }
        /// <summary>
        /// Truncates the curve value toward zero, so a curve value of 2.9 gives a duration of 2;
        /// any result above 0 switches the damage entry to damage over time.
        /// </summary>
        private int GetDurationAtSkillLevel(int level)
        {
            if (string.IsNullOrEmpty(durationLevelUpCurve) || durationLevelUpCurve.Equals("None"))
            {
                return 0;
            }
            return (int)owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(durationLevelUpCurve, level);
        }
		/// <summary>
		/// Adds the accumulator's percentage to the curve value, so a curve value of 40 with an
		/// accumulator add of 15 gives 55. The log line is written only when the combat manager
		/// asks for log strings, and combatLogString is cleared first because it is reused.
		/// </summary>
		protected override double GetDerivedStatPctAtSkillLevel(int levelToCheck)
		{	
			double myAmount = 0;
			if (!string.IsNullOrEmpty (derivedStatPctLevelUpCurve) && !derivedStatPctLevelUpCurve.Equals ("None")) {
				myAmount = owningSkill.GetCardDefinitionService ().GetCurveValueForSkillLevel (derivedStatPctLevelUpCurve, levelToCheck);	
			}

			float accScaledAmount = GetAccumulatorAddPct(levelToCheck);
			if (accScaledAmount != 0)
			{
				if (combatManager.UseCombatLogString())
				{
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases derivedStatPct by {0}%", accScaledAmount);
					combatManager.AddToCombatLog(combatLogString.ToString ());
				}
				myAmount += accScaledAmount;
			}
			
			return myAmount;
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
		/// Scales referenceAmount by the heal percentage and truncates toward zero: with a heal
		/// percentage of 25 and 130 damage, 130 × 0.25 = 32.5 becomes 32. skillUser and target are
		/// not used.
		/// </summary>
		override protected int CalculateHealAmount(CombatCardState skillUser, CombatCardState target, double referenceAmount)
		{
			double myHealPct = GetHealPctAtSkillLevel(currentSkillLevel) / 100.0;
			
			double myReferenceHealAmount = referenceAmount;
			
			double myCalcHealAmount = myReferenceHealAmount * myHealPct;
			return (int)myCalcHealAmount;
		}

        /// <summary>
        /// Claims the first free pool entry for the target's damage result, then the next free
        /// entry for the heal on the skill user. If only one entry is free, the damage is recorded,
        /// the heal is not, and the error below is logged.
        /// </summary>
        override protected void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
        {
            //if target isn't valid skip this target
            if (!DoesTargetHaveValidTags(target))
            {
                return;
            }
			
			// Damage is computed once so that the heal below uses the same value as the damage
			// result; a resist sets it to zero.
			int myDamageAmount = CalculateDamageForTarget(skillUser, target);
            //Add damage result first so it goes first in the Combat Log
            for (int i = 0; i < skillActionResultsPool.Length;i++)
            {
                if (!skillActionResultsPool[i].isUsed)
                {
                    skillActionResultsPool[i].target = target;
                    skillActionResultsPool[i].skillActionSource = this;
                    skillActionResultsPool[i].isUsed = true;
                    // On a resist, damageAmount stays unset and the heal below is based on zero
                    // damage.
                    if (IsSkillActionResisted(skillUser, target))
                    {
                        skillActionResultsPool[i].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
                        myDamageAmount = 0;
                    }
                    else
                    {
                        // Only unresisted hits count toward the accumulator.
                        if (trackSuccessesForAccumulator)
                        {
                            owningSkill.AddToAccumulatorValue(1);
                        }
                        // With a duration, the damage is stored as a damage-over-time flag amount
                        // instead of as immediate damageAmount.
                        if (GetDurationAtSkillLevel(currentSkillLevel) > 0)
                        {
                            skillActionResultsPool[i].skillActionResultFlag = SkillActionResult.SkillActionResultFlag.DamageOverTime;
							skillActionResultsPool[i].skillActionResultFlagAmount = myDamageAmount;
                            skillActionResultsPool[i].duration = GetDurationAtSkillLevel(currentSkillLevel);
                        }
                        else
                        {
                            skillActionResultsPool[i].damageAmount = myDamageAmount;
                        }
                    }
                    break;
                }
            }
            //Add heal result after damage result
			for (int j = 0; j < skillActionResultsPool.Length;j++)
	        {
	            if (!skillActionResultsPool[j].isUsed)
	            {
					skillActionResultsPool [j].target = skillUser;
                    skillActionResultsPool[j].skillActionSource = this;
					// The heal is computed in one go from the same value stored on the damage
					// entry, including when that damage is applied over time.
					skillActionResultsPool [j].healAmount = CalculateHealAmount(skillUser, target, myDamageAmount);
	                skillActionResultsPool[j].isUsed = true;
                    // The heal entry carries the same duration as the damage entry, which is 0
                    // when there is no duration curve.
                    skillActionResultsPool[j].duration = GetDurationAtSkillLevel(currentSkillLevel);
	                return;
	            }
	        }
            // Reached when no free entry is left for the heal, including when the damage loop also
            // found none.
            UnityEngine.Debug.LogError("Failed to find free skillActionResultsPool entry");
        }
   }
}
