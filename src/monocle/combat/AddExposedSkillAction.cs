/*
 * Applies an Exposed status lasting a number of turns to targets that pass the tag check and are
 * not resisted. Each outcome goes into a free slot of the shared result pool. The duration comes
 * from the duration curve at the current skill level, and each success bumps the owning skill's
 * accumulator when tracking is on. The description is built from a localized template and is empty
 * when the proc chance is zero or less.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class AddExposedSkillAction : SkillAction
	{
		public AddExposedSkillAction()
			: base()
		{
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Duration);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Accumulator);
		}

		public static string SkillActionName { get { return "addExposedSkillAction";  } }
		public override string GetSkillActionName()
		{
			return SkillActionName;
		}

		protected override string BuildSkillActionString(int skillLevel)
		{
			// A proc chance at or below zero means the action never fires at this level, so it
			// gets no description.
			if (GetProcPctAtSkillLevel(skillLevel) <= 0)
			{
				return string.Empty;
			}

			string resultStringKey = "kLang_SkillsDesc.AddExposedSkillAction";

			List<string> skillTokens = new List<string>();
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
			// cast to int, so 2.9 turns becomes 2.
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
				// The first free slot is claimed before the resist roll, so a resisted target
				// still uses up a slot, which holds only the Resist flag.
				if (!skillActionResultsPool[i].isUsed)
				{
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

						skillActionResultsPool[i].skillActionResultFlag = SkillActionResult.SkillActionResultFlag.Exposed;
						skillActionResultsPool[i].hasDuration = true;
						skillActionResultsPool[i].duration = GetDurationAtSkillLevel(currentSkillLevel);
					}

					return;
				}
			}

			// Reached only when every slot is in use; this target then gets no result.
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
	}
}
