/*
 * Describes and applies a stat buff: a flat amount, a percentage or both, added to the stat named
 * by statToBuff, with a duration in turns. Level curves supply proc chance, amounts and duration,
 * each read through a helper that yields 0 when its curve is unset or "None".
 * BuildSkillActionString assembles a localized description from those values, and
 * AddSkillActionToPool writes the combined curve-plus-accumulator amounts into a free
 * skillActionResultsPool slot for each target. CopyWrapperDataToSkillActionDefinitionInfo and
 * PopulateFromSkillActionDefinitionInfo carry statToBuff to and from the definition as an enum
 * name.
 */
using jalvabex.prirovex.sharedcomponents.core;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class BuffStatSkillAction : SkillAction
    {
		/// <summary>
		/// Stored in definitions by its enum name and parsed back on load.
		/// </summary>
		public BuffStats statToBuff;

        public BuffStatSkillAction()
        {
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.AddAmount);
			usedCurveTypes.Add(SkillCurveUsedTypes.Duration);
			usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
		}
		
		public static string SkillActionName 
		{
			get { return "buffStatAction"; }
		}

        public override string GetSkillActionName()
        {
            return SkillActionName;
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
				string messageKey = "kLang_SkillsDesc.BuffStatSkillAccumulatorAction";
				List<string> replacements = new List<string>();
				replacements.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
				// The stat is shown through its localized kLang_Stat name.
				replacements.Add(LocalizationManager.GetInstance().GetString("kLang_Stat."+statToBuff.ToString()));
				
				// The flat amount wins when positive; otherwise the percentage is shown, e.g.
				// amount 0 and percentage 15 show "15%".
				if (GetAddAmountAtSkillLevel(skillLevel) > 0)
				{
					replacements.Add(GetAddAmountAtSkillLevel(skillLevel).ToString());
				}
				else
				{
					replacements.Add(GetAddPctAtSkillLevel(skillLevel).ToString() + "%");
				}
				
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

				
				// This template gets proc %, stat, buff value, accumulator bonus and accumulator
				// targets, without the skill targets string; the plain template below gets proc %,
				// stat, targets and buff value.
				actionString = LocalizationManager.GetInstance().GetString (messageKey, replacements);
			}
			else
			{
				string messageKey = "kLang_SkillsDesc.BuffStatSkillAction";
				List<string> replacements = new List<string>();
				replacements.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
				replacements.Add(LocalizationManager.GetInstance().GetString("kLang_Stat."+statToBuff.ToString()));
				replacements.Add(GetSkillTargetsString());
				
				if (GetAddAmountAtSkillLevel(skillLevel) > 0)
				{
					replacements.Add(GetAddAmountAtSkillLevel(skillLevel).ToString());
				}
				else
				{
					replacements.Add(GetAddPctAtSkillLevel(skillLevel).ToString() + "%");
				}
				
				actionString = LocalizationManager.GetInstance().GetString (messageKey, replacements);
			}
			
			// Duration text is appended only for a positive duration, using the singular key for
			// exactly 1 turn and the plural key otherwise.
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
        /// The curve value is truncated to whole turns, e.g. 2.7 becomes 2; 0 when no curve is set.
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
        /// Flat buff from the curve, or 0 when the curve is unset or "None".
        /// </summary>
        private float GetAddAmountAtSkillLevel(int level)
        {
			if (string.IsNullOrEmpty (addAmountLevelUpCurve) 
					|| addAmountLevelUpCurve.Equals ("None")) 
			{
				return 0;
			}
			return (float)owningSkill.GetCardDefinitionService ().
				GetCurveValueForSkillLevel (addAmountLevelUpCurve, level);
        }

        /// <summary>
        /// Percentage buff from the curve, or 0 when the curve is unset or "None".
        /// </summary>
        private float GetAddPctAtSkillLevel(int level)
        {
			if (string.IsNullOrEmpty (addPctLevelUpCurve) 
					|| addPctLevelUpCurve.Equals ("None")) 
			{
				return 0;
			}
			return (float)owningSkill.GetCardDefinitionService ().
				GetCurveValueForSkillLevel (addPctLevelUpCurve, level);
        }
		
		/// <summary>
		/// Curve amount plus the accumulator's flat bonus from GetAccumulatorAddAmount; e.g. 10 and
		/// 5 give 15, and the log line is written only for a nonzero bonus.
		/// </summary>
		private float GetTotalAddAmountAtSkillLevelWithAccumuators(int level)
		{
			float totalAdd = GetAddAmountAtSkillLevel(level);
			int accumulatorAddAmount = GetAccumulatorAddAmount(level);
			if (accumulatorAddAmount != 0)
			{
				if (combatManager.UseCombatLogString())
				{
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases BuffStatSkillAction by {0}" , accumulatorAddAmount );
					combatManager.AddToCombatLog(combatLogString.ToString());
				}
				totalAdd += accumulatorAddAmount;
			}
			
			return totalAdd;
		}
		
		/// <summary>
		/// Same as the flat total, but adds GetAccumulatorAddPct to the percentage curve; e.g. 20
		/// and 5 give 25.
		/// </summary>
		private float GetTotalAddPctAtSkillLevelWithAccumuators(int level)
		{
			float totalAdd = GetAddPctAtSkillLevel(level);
			float accumulatorAddPct = GetAccumulatorAddPct(level);
			if (accumulatorAddPct != 0)
			{
				if (combatManager.UseCombatLogString())
				{
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases BuffStatSkillAction by {0}" , accumulatorAddPct );
					combatManager.AddToCombatLog(combatLogString.ToString());
				}
				totalAdd += accumulatorAddPct;
			}
			
			return totalAdd;
		}

		public override void CopyWrapperDataToSkillActionDefinitionInfo()
        {
            base.CopyWrapperDataToSkillActionDefinitionInfo();
                        
            skillActionDefinitionInfo.skillActionName = GetSkillActionName();
            // Saved as the enum name so PopulateFromSkillActionDefinitionInfo can parse it back.
            skillActionDefinitionInfo.statToBuff = statToBuff.ToString();
        }

        public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
        {
            base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
            // A null name leaves statToBuff as it was; a name that is not a BuffStats member makes
            // Enum.Parse throw.
            if (skillActionDefinitionInfo.statToBuff != null)
            {
                statToBuff = (BuffStats)(System.Enum.Parse(typeof(BuffStats), skillActionDefinitionInfo.statToBuff));
            }
        }
		
		/// <summary>
		/// Claims the first unused pool slot for a target that passes the tag check; if the pool is
		/// full the result is dropped and an error logged.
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
					
                    if (IsSkillActionResisted(skillUser, target))
					{
						// A resisted buff only gets the Resist flag; the slot keeps isUsed and
						// target but no stat values, and the accumulator is not advanced.
						skillActionResultsPool[poolIndex].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
					}
					else
					{
                        if (trackSuccessesForAccumulator)
                        {
                            owningSkill.AddToAccumulatorValue(1);
                        }

						// Both flat and percentage totals are written, so either or both can
						// apply; all values use currentSkillLevel.
						skillActionResultsPool[poolIndex].skillActionResultFlag = SkillActionResult.SkillActionResultFlag.BuffStat;
                    	skillActionResultsPool[poolIndex].affectedBuffStat = statToBuff;						
						skillActionResultsPool[poolIndex].statAddAmount = GetTotalAddAmountAtSkillLevelWithAccumuators(currentSkillLevel);
						skillActionResultsPool[poolIndex].statAddPctAmount = GetTotalAddPctAtSkillLevelWithAccumuators(currentSkillLevel);
						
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
