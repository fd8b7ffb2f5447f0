/*
 * Describes and applies a damaging skill action whose strength is a percentage of a derived stat,
 * optionally raised by an accumulator. BuildSkillActionString turns the level curves into a
 * localized description and picks a separate accumulator wording when accumulatorType is set. In
 * combat, AddSkillActionToPool claims a free slot in the shared skillActionResultsPool for each
 * target and fills it with either a Resist flag or a calculated damage amount.
 * GetDerivedStatPctAtSkillLevel overrides the base lookup so the accumulator's percentage bonus is
 * added to the curve value.
 */
using jalvabex.prirovex.sharedcomponents.core;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class AttackSkillAction : DamageSkillAction
    {
		public AttackSkillAction()
		{
			// Adds the proc, derived-stat and accumulator curve kinds to usedCurveTypes, the list
			// kept by the base class.
			usedCurveTypes.Add ( SkillCurveUsedTypes.ProcPct );
			usedCurveTypes.Add ( SkillCurveUsedTypes.DerivedStat );
			usedCurveTypes.Add ( SkillCurveUsedTypes.Accumulator );
		}
		
		public static string SkillActionName 
		{
			get { return "attackSkillAction"; }
		}

        public override string GetSkillActionName()
        {
            return SkillActionName;
        }

        protected override string BuildSkillActionString(int skillLevel)
        {
            // A zero or negative proc chance yields an empty description, so an action that can
            // never fire is not described at all.
            if (GetProcPctAtSkillLevel(skillLevel) <= 0)
            {
                return string.Empty;
            }
			
			string actionString = string.Empty;
			
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				string messageKey = "kLang_SkillsDesc.AttackSkillAccumulatorAction";
				List<string> replacements = new List<string>();
				replacements.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
				replacements.Add(GetSkillTargetsString());
				replacements.Add(GetDerivedStatPctAtSkillLevel(skillLevel).ToString());
				replacements.Add(derivedStatType.ToString());
				
				// A positive flat accumulator amount is shown; otherwise the percentage is shown
				// with a % sign, so zero for both displays as "0%".
				if (GetAccumulatorAddAmountAtSkillLevel(skillLevel) > 0)
				{
					replacements.Add(GetAccumulatorAddAmountAtSkillLevel(skillLevel).ToString());
				}
				else
				{
					replacements.Add(GetAccumulatorAddPctAtSkillLevel(skillLevel).ToString() + "%");
				}
                
                // Localized tag and status names are joined with no separator, then a space and
                // the accumulator-type text follow; with no tags or flags the string starts with
                // that space.
                string accumulatorTargetsString = string.Empty;
                foreach (string tag in accumulatorTags)
                {
                    accumulatorTargetsString += LocalizationManager.GetInstance().GetString("kLang_Tag." + tag.ToString());
                }
                foreach (SkillActionResult.SkillActionResultFlag resultFlag in accumulatorFlags)
                {
                    accumulatorTargetsString += LocalizationManager.GetInstance().GetString("kLang_Battle_Status." + resultFlag.ToString());
                }
                accumulatorTargetsString += " " + LocalizationManager.GetInstance().GetString("kLang_SkillsDesc_AccumulatorTargets." + accumulatorType.ToString());

                replacements.Add(accumulatorTargetsString);
				
				// The accumulator template gets six values in order: proc %, targets, derived %,
				// stat, accumulator bonus and accumulator targets.
				actionString = LocalizationManager.GetInstance().GetString (messageKey, replacements);
			}
			else
			{
				string messageKey = "kLang_SkillsDesc.AttackSkillAction";
				List<string> replacements = new List<string>();
				replacements.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
				replacements.Add(GetSkillTargetsString());
				replacements.Add(GetDerivedStatPctAtSkillLevel(skillLevel).ToString());
				// The stat goes in as its raw enum name, not through a localized key.
				replacements.Add(derivedStatType.ToString());
				
				actionString = LocalizationManager.GetInstance().GetString (messageKey, replacements);
			}
			
			return actionString;
        }

		public override string GetSkillActionWarningsAtLevel(int skillLevel) 
		{
			string warningsString = base.GetSkillActionWarningsAtLevel(skillLevel);
			return warningsString;
		}				

        /// <summary>
        /// Returns the curve value for the level, or 0 when the curve is unset or "None", plus
        /// GetAccumulatorAddPct; e.g. a curve value of 50 and a bonus of 10 give 60.
        /// </summary>
        protected override double GetDerivedStatPctAtSkillLevel(int levelToCheck)
        {
			double derivedStatPctToReturn = 0;
			if (!string.IsNullOrEmpty (derivedStatPctLevelUpCurve) 
					&& !derivedStatPctLevelUpCurve.Equals ("None")) 
			{
				derivedStatPctToReturn = owningSkill.GetCardDefinitionService ().
				GetCurveValueForSkillLevel (derivedStatPctLevelUpCurve, levelToCheck);
			}

			float accumulatorPct = GetAccumulatorAddPct(levelToCheck);
			if (accumulatorPct != 0)
			{
				if (combatManager.UseCombatLogString())
				{
					// Clearing the shared builder first keeps earlier log text out of this entry.
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases derivedStatPct by {0}%" , accumulatorPct );
					combatManager.AddToCombatLog(combatLogString.ToString());
				}
				derivedStatPctToReturn += accumulatorPct;
			}
			
			return derivedStatPctToReturn;
        }
				
		public override void CopyWrapperDataToSkillActionDefinitionInfo()
        {
            base.CopyWrapperDataToSkillActionDefinitionInfo();
                        
            skillActionDefinitionInfo.skillActionName = GetSkillActionName();
        }

        public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
        {
            base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
        }
		
		/// <summary>
		/// Uses the first unused pool slot; targets failing the tag check get no slot, and if every
		/// slot is in use the result is dropped and only an error is logged.
		/// </summary>
		protected override void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
		{
			if (!DoesTargetHaveValidTags(target))
				return;
			
			for (int poolIndex = 0; poolIndex < skillActionResultsPool.Length; poolIndex++)
			{
				if (!skillActionResultsPool[poolIndex].isUsed)
				{
					skillActionResultsPool[poolIndex].target = target;
					skillActionResultsPool[poolIndex].skillActionSource = this;
					skillActionResultsPool[poolIndex].isUsed = true;
					
					if (IsSkillActionResisted(skillUser, target))
					{
						// Resist is ORed in, so flags already on the slot stay; no damage is
						// calculated and the accumulator is not advanced.
						skillActionResultsPool[poolIndex].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
					}
					else
					{
                        if (trackSuccessesForAccumulator)
                        {
                            // Each unresisted hit counts once toward the owning skill's
                            // accumulator, before damage is computed.
                            owningSkill.AddToAccumulatorValue(1);
                        }

						skillActionResultsPool[poolIndex].damageAmount    = CalculateDamageForTarget(skillUser, target);
						// Assignment replaces any flags already on the slot with those from
						// GetDamageResultFlags.
						skillActionResultsPool[poolIndex].damageResultFlag = GetDamageResultFlags();
					}
					return;
				}
			}
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
		
    }
}
