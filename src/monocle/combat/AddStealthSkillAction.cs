/*
 * Puts a Stealthed status on targets that pass the tag check and are not resisted. Each outcome is
 * recorded in a free slot of the shared result pool, with a duration read from the duration curve
 * at the current skill level. There is no immunity check, so only a resist blocks the status.
 * Successes bump the owning skill's accumulator when tracking is on, and the description is empty
 * when the proc chance is zero or less.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class AddStealthSkillAction : SkillAction
	{
		public AddStealthSkillAction()
			: base()
		{
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Duration);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Accumulator);
		}

		public static string SkillActionName { get { return "addStealthSkillAction"; } }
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

			string resultStringKey = "kLang_SkillsDesc.AddStealthSkillAction";

			List <string> skillTokens = new List<string>();
			skillTokens.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			// Token order is the proc percent, then a localized label keyed by the targets enum
			// name, then the generic target text.
			skillTokens.Add(LocalizationManager.GetInstance().GetString("kLang_SkillsDesc_Targets." + targets.ToString()));
			skillTokens.Add(GetSkillTargetsString());

			string accumString = string.Empty;
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				accumString = "\nTODO - Add accumulator Description";
			}

			return LocalizationManager.GetInstance().GetString(resultStringKey, skillTokens) + accumString;
		}

		private int GetDurationAtSkillLevel(int level)
		{
			// An unset curve name or the literal None gives 0 turns; other curve values are cast
			// to int, dropping any fraction.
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
					// The slot is claimed before the resist roll, so a resisted target still uses
					// one, which holds only the Resist flag.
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

						skillActionResultsPool[i].skillActionResultFlag = SkillActionResult.SkillActionResultFlag.Stealthed;
						skillActionResultsPool[i].duration = GetDurationAtSkillLevel(currentSkillLevel);
						skillActionResultsPool[i].hasDuration = true;
					}

					return;
				}
			}

			// Reached only when every slot is in use; the target then gets no result.
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
	}
}
