/*
 * Describes and applies a stat debuff that lowers the stat named by statToBuff by a flat amount, a
 * percentage or both, for a duration in turns. Level curves give proc chance, removal amounts and
 * duration, each 0 when its curve is unset or "None". BuildSkillActionString builds a localized
 * description from these, while AddSkillActionToPool stores negated curve-plus-accumulator totals
 * in a free skillActionResultsPool slot per target, so a debuff travels in the same statAdd fields
 * a buff uses. Definitions carry statToBuff as an enum name through
 * CopyWrapperDataToSkillActionDefinitionInfo and PopulateFromSkillActionDefinitionInfo.
 */
using jalvabex.prirovex.sharedcomponents.core;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class DebuffStatSkillAction : SkillAction
    {
		/// <summary>
		/// The stat to lower; it shares the BuffStats type with the buff action, and the values
		/// written for it are negated.
		/// </summary>
		public BuffStats statToBuff;

        public DebuffStatSkillAction()
        {
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.RemoveAmount);
			usedCurveTypes.Add(SkillCurveUsedTypes.Duration);
			usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
		}
		
		public static string SkillActionName 
		{
			get { return "debuffStatAction"; }
		}

        public override string GetSkillActionName()
        {
            return SkillActionName;
        }
		
		/// <summary>
		/// Answers true to the base class's ResistanceCanBlockProc query, unlike the other actions
		/// in this document, which leave it to the base class.
		/// </summary>
		public override bool ResistanceCanBlockProc()
		{
			return true;
		}

        protected override string BuildSkillActionString(int skillLevel)
        {
            // A zero or negative proc chance gives an empty description.
            if (GetProcPctAtSkillLevel(skillLevel) <= 0)
            {
                return string.Empty;
            }
			
			string actionString = string.Empty;
			
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				string messageKey = "kLang_SkillsDesc.DebuffStatSkillAccumulatorAction";
				List<string> replacements = new List<string>();
				replacements.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
				replacements.Add(LocalizationManager.GetInstance().GetString("kLang_Stat."+statToBuff.ToString()));
				
				// The flat reduction is shown when positive; otherwise the percentage with a %
				// sign.
				if (GetRemoveAmountAtSkillLevel(skillLevel) > 0)
				{
					replacements.Add(GetRemoveAmountAtSkillLevel(skillLevel).ToString());
				}
				else
				{
					replacements.Add(GetRemovePctAtSkillLevel(skillLevel).ToString() + "%");
                }

				// A positive flat accumulator bonus is shown; otherwise its percentage.
				if (GetAccumulatorAddAmountAtSkillLevel(skillLevel) > 0)
				{
					replacements.Add(GetAccumulatorAddAmountAtSkillLevel(skillLevel).ToString());
				}
				else
				{
					replacements.Add(GetAccumulatorAddPctAtSkillLevel(skillLevel).ToString() + "%");
				}
                

                // Tag and status names are joined with no separator, then a space and the
                // localized accumulator-type text.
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

				
				// This template gets proc %, stat, reduction, accumulator bonus and accumulator
				// targets; the plain template below also gets the skill targets string, placed
				// after the stat, and no accumulator values.
				actionString = LocalizationManager.GetInstance().GetString (messageKey, replacements);
			}
			else
			{
				string messageKey = "kLang_SkillsDesc.DebuffStatSkillAction";
				List<string> replacements = new List<string>();
				replacements.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
				replacements.Add(LocalizationManager.GetInstance().GetString("kLang_Stat."+statToBuff.ToString()));
				replacements.Add(GetSkillTargetsString());

				if (GetRemoveAmountAtSkillLevel(skillLevel) > 0)
				{
					replacements.Add(GetRemoveAmountAtSkillLevel(skillLevel).ToString());
				}
				else
				{
					replacements.Add(GetRemovePctAtSkillLevel(skillLevel).ToString() + "%");
				}
				
				actionString = LocalizationManager.GetInstance().GetString (messageKey, replacements);
			}
			
			// Only a positive duration is described, with the singular key for 1 turn and the
			// plural key otherwise.
			if (GetDurationAtSkillLevel(skillLevel) > 0)
			{						
				List<string> replacements = new List<string>();
				int duration = GetDurationAtSkillLevel(skillLevel);
				replacements.Add(duration.ToString());
				
				if (duration == 1)
				{
					actionString += LocalizationManager.GetInstance().GetString ("kLang_SkillsDesc.ForTurn", replacements);
				}
				else
				{
					actionString += LocalizationManager.GetInstance().GetString ("kLang_SkillsDesc.ForTurns", replacements);
				}
			}
			
			return actionString;
        }

        /// <summary>
        /// Curve value truncated to whole turns; 0 when no curve is set.
        /// </summary>
        private int GetDurationAtSkillLevel(int level)
        {
			if (string.IsNullOrEmpty (durationLevelUpCurve) 
				|| durationLevelUpCurve.Equals ("None")) 
			{
				return 0;
			}
			return (int)owningSkill.GetCardDefinitionService ().
				GetCurveValueForSkillLevel (durationLevelUpCurve, level);
        }

        /// <summary>
        /// Flat reduction from the curve, or 0 when the curve is unset or "None".
        /// </summary>
        private float GetRemoveAmountAtSkillLevel(int level)
        {
			if (string.IsNullOrEmpty (removeAmountLevelUpCurve) 
					|| removeAmountLevelUpCurve.Equals ("None")) 
			{
				return 0;
			}
			return (float)owningSkill.GetCardDefinitionService ().
				GetCurveValueForSkillLevel (removeAmountLevelUpCurve, level);
        }

        /// <summary>
        /// Percentage reduction from the curve, or 0 when the curve is unset or "None".
        /// </summary>
        private float GetRemovePctAtSkillLevel(int level)
        {
			if (string.IsNullOrEmpty (removePctLevelUpCurve) 
					|| removePctLevelUpCurve.Equals ("None")) 
			{
				return 0;
			}
			return (float)owningSkill.GetCardDefinitionService ().
				GetCurveValueForSkillLevel (removePctLevelUpCurve, level);
        }
		
		/// <summary>
		/// Adds the flat bonus from GetAccumulatorAddAmountAtSkillLevel to the curve amount; e.g. 5
		/// plus 3 gives 8, which the pool code stores as -8.
		/// </summary>
		private float GetTotalRemoveAmountAtSkillLevelWithAccumuators(int level)
		{
			float totalRemoveAmount = GetRemoveAmountAtSkillLevel(level);
			
			float accumulatorAddAmount = GetAccumulatorAddAmountAtSkillLevel(level);
			if (accumulatorAddAmount != 0)
			{
				if (combatManager.UseCombatLogString())
				{
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases DebuffStatSkillAction by {0}" , accumulatorAddAmount );
					combatManager.AddToCombatLog(combatLogString.ToString());
				}
				totalRemoveAmount += accumulatorAddAmount;
			}
			
			return totalRemoveAmount;
		}
		
		/// <summary>
		/// Adds GetAccumulatorAddPctAtSkillLevel to the percentage curve; e.g. 10 plus 5 gives 15,
		/// stored as -15.
		/// </summary>
		private float GetTotalRemovePctAtSkillLevelWithAccumuators(int level)
		{
			float totalRemovePct = GetRemovePctAtSkillLevel(level);
			float accumulatorAddPct = GetAccumulatorAddPctAtSkillLevel(level);
			if (accumulatorAddPct != 0)
			{
				if (combatManager.UseCombatLogString())
				{
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases DebuffStatSkillAction by {0}" , accumulatorAddPct );
					combatManager.AddToCombatLog(combatLogString.ToString());
				}
				totalRemovePct += accumulatorAddPct;
			}
			
			return totalRemovePct;
		}
		
		public override void CopyWrapperDataToSkillActionDefinitionInfo()
        {
            base.CopyWrapperDataToSkillActionDefinitionInfo();
                        
            skillActionDefinitionInfo.skillActionName = GetSkillActionName();
            // Saved as the enum name so it can be parsed back on load.
            skillActionDefinitionInfo.statToBuff = statToBuff.ToString();
        }

        public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
        {
            base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
            // A null name leaves statToBuff unchanged; a name that is not a BuffStats member makes
            // Enum.Parse throw.
            if (skillActionDefinitionInfo.statToBuff != null)
            {
                statToBuff = (BuffStats)(System.Enum.Parse(typeof(BuffStats), skillActionDefinitionInfo.statToBuff));
            }
        }

        /// <summary>
        /// Claims the first unused pool slot for a target passing the tag check; a full pool drops
        /// the result and logs an error.
        /// </summary>
        protected override void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
        {
			if (!DoesTargetHaveValidTags(target))
				return;
			
			for (int poolIndex = 0; poolIndex < skillActionResultsPool.Length; poolIndex++)
			{
				if (!skillActionResultsPool[poolIndex].isUsed)
				{
					skillActionResultsPool[poolIndex].isUsed = true;
					skillActionResultsPool[poolIndex].target = target;
					// The DebuffStat flag is set before the resist check, so a resisted entry
					// still carries it alongside Resist.
					skillActionResultsPool[poolIndex].skillActionResultFlag = SkillActionResult.SkillActionResultFlag.DebuffStat;
                    
                    if (IsSkillActionResisted(skillUser, target))
					{
						skillActionResultsPool[poolIndex].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
					}
					else
					{
                        // Only an unresisted debuff advances the owning skill's accumulator.
                        if (trackSuccessesForAccumulator)
                        {
                            owningSkill.AddToAccumulatorValue(1);
                        }

						skillActionResultsPool[poolIndex].affectedBuffStat = statToBuff;						
						// Totals are negated so the shared statAdd fields carry a reduction: a
						// total of 8 becomes -8.
						skillActionResultsPool[poolIndex].statAddAmount = -GetTotalRemoveAmountAtSkillLevelWithAccumuators(currentSkillLevel);
						skillActionResultsPool[poolIndex].statAddPctAmount =  -GetTotalRemovePctAtSkillLevelWithAccumuators(currentSkillLevel);
						
						skillActionResultsPool[poolIndex].duration = GetDurationAtSkillLevel(currentSkillLevel);
						// hasDuration is set even when the duration curve yields 0.
						skillActionResultsPool[poolIndex].hasDuration = true;
					}
					return;
				}
			}
			Debug.LogError("Failed to find free skillActionResultsPool entry");
        }

    }
}
