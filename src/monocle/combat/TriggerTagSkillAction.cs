/*
 * Skill action that records a tag-out in a free slot of the results pool. When it targets its
 * user, the user is tagged and given a resurrect heal of 1. Nothing is recorded unless the skill
 * user's cardOwner has a tagged combatant. Unlike the ally attack action, it registers only the
 * proc percentage curve and never adds to the accumulator.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class TriggerTagSkillAction : SkillAction
	{
		public static string		SkillActionName										{ get { return "tagSkillAction"; } }
		public TriggerTagSkillAction()
		{
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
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
	
			string localizedDescriptionKey			= "kLang_SkillsDesc.TriggerTagSkillAction";
			List<string> descriptionVariables 		= new List<string>();
			descriptionVariables.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			descriptionVariables.Add(GetSkillTargetsString());

			string accumulatorDescription			= string.Empty;
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				accumulatorDescription = "\nTODO - Add TriggerTagSkillAction accumulator Description";
			}
			
			return LocalizationManager.GetInstance().GetString(localizedDescriptionKey, descriptionVariables) + accumulatorDescription;
		}

		/// <summary>
		/// Adds no warnings of its own and returns the base text unchanged.
		/// </summary>
		public override string GetSkillActionWarningsAtLevel(int skillLevel)
		{
			string outString										= base.GetSkillActionWarningsAtLevel(skillLevel);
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
			// A dead target is expected when the owning skill triggers on death. For other skills
			// it is reported with Debug.LogError, and processing continues.
			if (!target.IsAlive())
			{
				if (!owningSkill.DoesTriggerOnDeath())
				{
					Debug.LogError("AddSkillActionToPool trying to trigger tag on dead target");
				}
			}

			if (!DoesTargetHaveValidTags(target))
			{
				return;
			}

			// If the user's cardOwner has no tagged combatant, the call ends before a slot is
			// taken, with a combat log line when logging is on.
			if (combatManager.GetTaggedCombatant(skillUser.cardOwner) == null)
			{
				if (combatManager.UseCombatLogString())
				{
					combatManager.AddToCombatLog(skillUser.GetNameForLog() + " tried to tag out on death, but had nobody to tag with");
				}
				
				return;
			}

			// The first free slot wins and is marked used before the resist roll, so resisted
			// attempts also consume it.
			for (int i = 0; i < skillActionResultsPool.Length; ++i)
			{
				if (!skillActionResultsPool[i].isUsed)
				{
					skillActionResultsPool[i].isUsed 						= true;

					
					// check resist
					if (IsSkillActionResisted(skillUser, target))
					{
						skillActionResultsPool[i].damageResultFlag		|= SkillActionResult.DamageResultFlag.Resist;
					}
					else
					{
						// With Self targets, the tag, the target and the heal of 1 all point at
						// the skill user instead of the target passed in.
						if (targets == Targets.Self)
						{
							// leader ability....heal skill user
							skillActionResultsPool[i].targetToTriggerTag	= skillUser;
							skillActionResultsPool[i].target				= skillUser;
							skillActionResultsPool[i].resurrectHealAmount	= 1;
						}
						else
						{	
							// on death....trigger ally
							skillActionResultsPool[i].targetToTriggerTag	= target;
						}
					}
					
					return;
				}
			}
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
	}
}
