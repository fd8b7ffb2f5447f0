/*
 * Applies a damage-over-time status to targets that pass the tag check and are not resisted. For
 * each one it stores, in a free slot of the shared result pool, the amount from the inherited
 * damage calculation, the duration from the duration curve and this action as the source. The
 * derived-stat percentage is overridden so that an accumulator bonus is added on top of the level
 * curve. Successes bump the owning skill's accumulator when tracking is on, and the description is
 * empty when the proc chance is zero or less.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class AttackDotSkillAction : DamageSkillAction
	{
		public AttackDotSkillAction()
			: base()
		{
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.DerivedStat);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Duration);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Accumulator);
		}

		public static string SkillActionName { get { return "attackDotSkillAction"; } }
		public override string GetSkillActionName()
		{
			return SkillActionName;
		}

		protected override string BuildSkillActionString(int skillLevel)
		{
            if (GetProcPctAtSkillLevel(skillLevel) <= 0)
            {
                return string.Empty;
            }

            string resultStringKey = "kLang_SkillsDesc.AttackDotSkillAction";

            List<string> skillTokens = new List<string>();
            skillTokens.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
            skillTokens.Add(GetSkillTargetsString());
            // Tokens are the proc percent, the target text, the accumulator-adjusted stat percent,
            // the raw enum name of the derived stat and then the duration in turns.
            skillTokens.Add(GetDerivedStatPctAtSkillLevel(skillLevel).ToString());
            skillTokens.Add(derivedStatType.ToString());
			skillTokens.Add(GetDurationAtSkillLevel(skillLevel).ToString());

            string accumString = string.Empty;
            if (accumulatorType != AccumulatorTypes.Unused)
            {
                accumString = "\nTODO - Add AttackDotSkillAction accumulator Description";
            }

            return LocalizationManager.GetInstance().GetString(resultStringKey, skillTokens) + accumString;
		}

		protected override double GetDerivedStatPctAtSkillLevel(int levelToCheck)
		{
			double derivedStatPct = 0;
			// An unset curve name or the literal None leaves the base at 0 percent before any
			// accumulator bonus.
			if (!string.IsNullOrEmpty(derivedStatPctLevelUpCurve) && !derivedStatPctLevelUpCurve.Equals("None"))
			{
				derivedStatPct = owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(derivedStatPctLevelUpCurve, levelToCheck);
			}

			// handle accumulator
			float accumulatorAdd = GetAccumulatorAddPct(levelToCheck);
			if (accumulatorAdd != 0.0f)
			{
				if (combatManager.UseCombatLogString())
				{
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases derivedStatPct by {0}%", accumulatorAdd);
					combatManager.AddToCombatLog(combatLogString.ToString());
				}

				// The bonus is added in percent points: a curve value of 40 and a bonus of 10 give
				// 50. The log line is written on every call with a non-zero bonus, including calls
				// made while building the description.
				derivedStatPct += accumulatorAdd;
			}

			return derivedStatPct;
		}

		private int GetDurationAtSkillLevel(int level)
		{
			// No curve gives 0 turns; other curve values are truncated to int.
			if (string.IsNullOrEmpty(durationLevelUpCurve) || durationLevelUpCurve.Equals("None"))
			{
				return 0;
			}

			return (int)owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(durationLevelUpCurve, level);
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

		protected override void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
		{
			if (!DoesTargetHaveValidTags(target))
			{
				return;
			}

			for (int i = 0; i < skillActionResultsPool.Length; i++)
			{
				if (!skillActionResultsPool[i].isUsed)
				{
					skillActionResultsPool[i].target = target;
					// Among the actions in this set, only this one records itself as the result's
					// source.
					skillActionResultsPool[i].skillActionSource = this;
					skillActionResultsPool[i].isUsed = true;

					// handle resist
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

						// Damage is computed from the user and the target at the moment the status
						// is applied, and it is stored as an int.
						skillActionResultsPool[i].skillActionResultFlagAmount = CalculateDamageForTarget(skillUser, target);
						skillActionResultsPool[i].skillActionResultFlag = SkillActionResult.SkillActionResultFlag.DamageOverTime;
						skillActionResultsPool[i].duration = GetDurationAtSkillLevel(currentSkillLevel);
						skillActionResultsPool[i].hasDuration = true;
					}

					return;
				}
			}

			// Reached only when every slot is in use; the target gets no result.
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
	}
}
