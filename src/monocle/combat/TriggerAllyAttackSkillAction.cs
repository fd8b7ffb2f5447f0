/*
 * Skill action that, when it lands, records an ally card to trigger in a free slot of the shared
 * results pool. The constructor registers the proc percentage and accumulator curves. The
 * description comes from a localized template, warnings flag enemy targeting, and saving stamps
 * this action's name into the definition.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class TriggerAllyAttackSkillAction : SkillAction
	{
		/// <summary>
		/// Written into skillActionDefinitionInfo on save, so the stored definition records this
		/// action's name.
		/// </summary>
		public static string		SkillActionName										{ get { return "allyAttackSkillAction"; } }
		public TriggerAllyAttackSkillAction()
		{
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
		}

		public override string GetSkillActionName()
		{
			return SkillActionName;
		}

		protected override string BuildSkillActionString(int skillLevel)
		{
			if (GetProcPctAtSkillLevel(skillLevel) <= 0)
			{
				// no description!
				return string.Empty;
			}
	
			string localizedDescriptionKey			= "kLang_SkillsDesc.TriggerAllyAttackSkillAction";
			List<string> descriptionVariables 		= new List<string>();
			// Template values go in this order: proc percentage first, then the targets text from
			// GetSkillTargetsString.
			descriptionVariables.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			descriptionVariables.Add(GetSkillTargetsString());

			string accumulatorDescription			= string.Empty;
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				accumulatorDescription = "\nTODO - Add TriggerAllyAttackSkillAction accumulator Description";
			}
			
			return LocalizationManager.GetInstance().GetString(localizedDescriptionKey, descriptionVariables) + accumulatorDescription;
		}

		public override string GetSkillActionWarningsAtLevel(int skillLevel)
		{
			string outString										= base.GetSkillActionWarningsAtLevel(skillLevel);

			// Any enemy targeting adds a warning to the base warnings text, since this action
			// triggers an ally.
			if (targets == Targets.TargetEnemy || targets == Targets.OneRandomEnemy || targets == Targets.AllEnemies)
			{
				outString += " (****** Warning! Trigger Ally Skill Action targets an enemy ******)\n";
			}

			return outString;
		}

		public override void		CopyWrapperDataToSkillActionDefinitionInfo()
		{
			base.CopyWrapperDataToSkillActionDefinitionInfo();
			skillActionDefinitionInfo.skillActionName			= GetSkillActionName();
		}
		public override void		PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
		}

		protected override void		AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
		{
			if (!target.IsAlive())
			{
				Debug.LogError("AddSkillActionToPool trying to add dead allyToTrigger");
			}

			// A target without valid tags returns here, before any pool slot is taken.
			if (!DoesTargetHaveValidTags(target))
			{
				return;
			}

			// Takes the first unused slot and marks it used before the resist roll, so a resisted
			// result still occupies it. If every slot is used, nothing is recorded and an error is
			// logged.
			for (int i = 0; i < skillActionResultsPool.Length; ++i)
			{
				if (!skillActionResultsPool[i].isUsed)
				{
					skillActionResultsPool[i].isUsed 		= true;

					
					// check resist
					if (IsSkillActionResisted(skillUser, target))
					{
						skillActionResultsPool[i].damageResultFlag		|= SkillActionResult.DamageResultFlag.Resist;
					}
					else
					{
						// Only unresisted results add 1 to the owning skill's accumulator, and
						// only when success tracking is on.
						if (trackSuccessesForAccumulator)
						{
							owningSkill.AddToAccumulatorValue(1);
						}
						
						skillActionResultsPool[i].allyToTrigger	= target;
					}
					return;
				}
			}
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
	}
}
