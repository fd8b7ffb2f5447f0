/*
 * Adds to the turn meters of targets that pass the tag check and are not resisted. The amount is a
 * percentage from the add-amount curve at the current skill level, plus any accumulator bonus, and
 * it is stored as a fraction in a free slot of the shared result pool. Successes bump the owning
 * skill's accumulator when tracking is on, and the description is empty when the proc chance is
 * zero or less.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class AddTurnMeterSkillAction : SkillAction
	{
		public AddTurnMeterSkillAction()
			: base()
		{
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.AddAmount);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Accumulator);
		}

		public static string SkillActionName { get { return "addTurnMeterSkillAction"; } }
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

			string resultStringKey = "kLang_SkillsDesc.AddTurnMeterSkillAction";

            List<string> skillTokens = new List<string>();
            skillTokens.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
            // The description shows the same accumulator-adjusted percent, so building it also
            // writes the accumulator log line whenever the bonus is non-zero.
            skillTokens.Add(GetAddPctAtSkillLevel(skillLevel).ToString());
            skillTokens.Add(GetSkillTargetsString());

            string accumString = string.Empty;
            if (accumulatorType != AccumulatorTypes.Unused)
            {
                accumString = "\nTODO - Add AddTurnMeterSkillAction accumulator Description";
            }
            return LocalizationManager.GetInstance().GetString(resultStringKey, skillTokens) + accumString ;
		}

		private float GetAddPctAtSkillLevel(int levelToCheck)
		{
			float addPct = 0;
			// An unset curve name or the literal None leaves the base at 0, so only an accumulator
			// bonus can make the result non-zero.
			if (!string.IsNullOrEmpty(addPctLevelUpCurve) && !addPctLevelUpCurve.Equals("None"))
			{
				addPct = (float)owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(addPctLevelUpCurve, levelToCheck);
			}

			// handle accumulator
			float accumulatorAdd = GetAccumulatorAddPct(levelToCheck);
			if (accumulatorAdd != 0.0f)
			{
				if (combatManager.UseCombatLogString())
				{
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases GetAddPctAtSkillLevel by {0}%", accumulatorAdd);
					combatManager.AddToCombatLog(combatLogString.ToString());
				}

				// The bonus is added in percent points: a curve value of 20 with an accumulator
				// bonus of 5 gives 25.
				addPct += accumulatorAdd;
			}

			return addPct;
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
					// The slot is claimed before the resist roll, so a resisted target still uses
					// one.
					skillActionResultsPool[i].isUsed = true;
					skillActionResultsPool[i].target = target;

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

                        // The percent becomes a fraction here, so 25 is stored as 0.25.
                        skillActionResultsPool[i].turnMeterAddPctAmount = (float)GetAddPctAtSkillLevel(currentSkillLevel) / 100f;
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\tAddSkillActionToPool sets turn meter add to  " + skillActionResultsPool[i].turnMeterAddPctAmount);
						}
					}

					return;
				}
			}

			// Reached only when every slot is in use; the target gets no result.
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
	}
}
