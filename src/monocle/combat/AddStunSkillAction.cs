/*
 * Stuns targets that pass the tag check for a number of turns read from the duration curve at the
 * current skill level. Each outcome is written into a free slot of the shared result pool. Stun
 * immunity is checked first; an immune target is logged and marked Immune with no resist roll.
 * Otherwise a resist roll decides between Resist and the Stunned status, and successes bump the
 * owning skill's accumulator when tracking is on.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class AddStunSkillAction : SkillAction
	{
		public AddStunSkillAction()
			: base()
		{
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Duration);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Accumulator);
		}

		public static string SkillActionName { get { return "addStunSkillAction"; } }
		public override string GetSkillActionName()
		{
			return SkillActionName;
		}

		protected override string BuildSkillActionString(int skillLevel)
		{
			//Cause {0}% chance to Sleep {1} for {2} terms
			if (GetProcPctAtSkillLevel(skillLevel) <= 0)
			{
				// With no chance to fire at this level, the action contributes no description.
				return string.Empty;
			}

			string resultStringKey = "kLang_SkillsDesc.AddStunSkillAction";

			List <string> skillTokens = new List<string>();
			// Tokens fill the template in order: the proc percent as {0}, the target text as {1}
			// and the duration in turns as {2}.
			skillTokens.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			skillTokens.Add(GetSkillTargetsString());
			skillTokens.Add(GetDurationAtSkillLevel(skillLevel).ToString());

			string accumString = string.Empty;
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				accumString = "\nTODO - Add accumulator Description";
			}

			return LocalizationManager.GetInstance().GetString(resultStringKey, skillTokens) + accumString;
		}

		private int GetDurationAtSkillLevel(int level)
		{
			// An unset curve name or the literal None gives 0 turns; otherwise the curve value is
			// truncated to int.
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
					skillActionResultsPool[i].isUsed = true;
					skillActionResultsPool[i].target = target;

					// handle immunity
					if (target.HasImmunity(SkillActionResult.SkillActionResultFlag.Stunned))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t" + target.GetNameForLog() + " is immune to " + SkillActionResult.SkillActionResultFlag.Stunned.ToString());
						}
						// Unlike AddFlagSkillAction, there is no ignore-immunity check here, and
						// an immune target skips the resist roll, so this slot carries the Immune
						// flag alone.
						skillActionResultsPool[i].damageResultFlag |= SkillActionResult.DamageResultFlag.Immune;
					}
					// handle resist
					else if (IsSkillActionResisted(skillUser, target))
					{
						skillActionResultsPool[i].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
					}
					else
					{
						if (trackSuccessesForAccumulator)
						{
							owningSkill.AddToAccumulatorValue(1);
						}

						skillActionResultsPool[i].skillActionResultFlag = SkillActionResult.SkillActionResultFlag.Stunned;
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
