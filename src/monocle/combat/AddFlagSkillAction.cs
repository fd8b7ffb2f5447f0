/*
 * Applies a configurable status, held in flagToApply, to targets that pass the tag check, after
 * weighing the target's immunity to that status and a resist roll. Each outcome goes into a free
 * slot of the shared result pool, with a duration from the duration curve at the current skill
 * level. The flag is stored in the definition info as its enum name and parsed back when
 * populated, so both directions must use the same names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class AddFlagSkillAction : SkillAction
	{
		public SkillActionResult.SkillActionResultFlag flagToApply;

		public AddFlagSkillAction()
			: base()
		{
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Duration);
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Accumulator);
		}

		public static string SkillActionName { get { return "addFlagSkillAction"; } }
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

			string resultStringKey = "kLang_SkillsDesc.addFlagSkillAction";

			List<string> skillTokens = new List<string>();
			skillTokens.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			// The status name is localized through a key built from the enum name, so Stunned
			// looks up kLang_Battle_Status.Stunned.
			skillTokens.Add(LocalizationManager.GetInstance().GetString("kLang_Battle_Status." + flagToApply.ToString()));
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
			skillActionDefinitionInfo.flagToApply = flagToApply.ToString();
		}

		public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
			// Enum.Parse matches the stored name case-sensitively and throws if it is not a member
			// of the enum.
			flagToApply = (SkillActionResult.SkillActionResultFlag)(Enum.Parse(typeof(SkillActionResult.SkillActionResultFlag), skillActionDefinitionInfo.flagToApply));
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

					// Stays true unless an unignored immunity or a resist blocks the status; only
					// while it is true are the flag, the duration and the accumulator bump
					// applied.
					bool hasResulted = true;

					// handle immunity
					if (target.HasImmunity(flagToApply))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t" + target.GetNameForLog() + " is immune to " + flagToApply.ToString());
						}

						// An immune target can still be hit when the user ignores that immunity;
						// the flow then falls through to the resist roll as if there were no
						// immunity.
						if (skillUser.CanIgnoreImmunity(flagToApply))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t" + skillUser.GetNameForLog() + " ignores immunity to " + flagToApply.ToString());
							}
						}
						else
						{
							skillActionResultsPool[i].damageResultFlag |= SkillActionResult.DamageResultFlag.Immune;
							hasResulted = false;
						}

					}

					// handle resist
					if (IsSkillActionResisted(skillUser, target))
					{
						// The resist roll runs even after an unignored immunity, so one slot can
						// carry both the Immune and the Resist flags.
						skillActionResultsPool[i].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
						hasResulted = false;
					}

					if (hasResulted)
					{
						if (trackSuccessesForAccumulator)
						{
							owningSkill.AddToAccumulatorValue(1);
						}

						skillActionResultsPool[i].skillActionResultFlag = flagToApply;
						skillActionResultsPool[i].hasDuration = true;
						skillActionResultsPool[i].duration = GetDurationAtSkillLevel(currentSkillLevel);
					}

					return;
				}
			}

			// Every slot was in use, so this target gets no result.
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
	}
}
