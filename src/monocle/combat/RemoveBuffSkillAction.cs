/*
 * Implements a skill action that strips buffs from targets, either one at random or all of them,
 * depending on buffsToRemove. The choice is saved in the definition info as the enum member's name
 * and read back in PopulateFromSkillActionDefinitionInfo. AddSkillActionToPool turns the choice
 * into a buff count on one free pool entry per valid target, unless the target resists.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class RemoveBuffSkillAction : SkillAction
    { 
        /// <summary>
        /// Member names are used both as localization key suffixes and as the saved value, so
        /// renaming one changes both.
        /// </summary>
        public enum BuffsToRemoveTypes
        {
            OneRandomBuff,
            AllBuffs
        }
        public BuffsToRemoveTypes buffsToRemove;

		public RemoveBuffSkillAction()
        {
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
        }

        public static string SkillActionName
        {
           get { return "removeBuffSkillAction"; }
        }
        
        public override string GetSkillActionName()
        {
            return SkillActionName;
        }
    
        override protected string BuildSkillActionString(int skillLevel)
        {
			if (GetProcPctAtSkillLevel(skillLevel) <=0)
			{
				return String.Empty;
			}
			
			string locKey = "kLang_SkillsDesc.RemoveBuffSkillAction";
			List<string> locParams = new List<string>();
			locParams.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
            // Looks up the localized label for the chosen mode, keyed by the enum member name.
            locParams.Add(LocalizationManager.GetInstance().GetString("kLang_SkillsDesc_RemoveBuffTypes." + buffsToRemove.ToString()));
			locParams.Add(GetSkillTargetsString());
			
			string acc = "";
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				acc ="\nTODO - Add RemoveBuffSkillAction accumulator Description";
			}
			return LocalizationManager.GetInstance().GetString(locKey, locParams) + acc;
        }
		
		public override void CopyWrapperDataToSkillActionDefinitionInfo ()
		{
			base.CopyWrapperDataToSkillActionDefinitionInfo ();
			skillActionDefinitionInfo.skillActionName = GetSkillActionName();
            skillActionDefinitionInfo.buffsToRemove = buffsToRemove.ToString();
		}
		
		public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
            // A null name leaves buffsToRemove at its current value; a name that matches no member
            // makes Enum.Parse throw.
            if (skillActionDefinitionInfo.buffsToRemove != null)
			{
                buffsToRemove = (BuffsToRemoveTypes)System.Enum.Parse(typeof(BuffsToRemoveTypes), skillActionDefinitionInfo.buffsToRemove);
			}
		}

        override protected void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
        {
            //if target isn't valid skip this target
            if (!DoesTargetHaveValidTags(target))
            {
                return;
            }
            for (int i = 0; i < skillActionResultsPool.Length;i++)
	        {
	            if (!skillActionResultsPool[i].isUsed)
	            {
                    // The entry is claimed before the resist check, so a resisted target still
                    // uses a pool entry that carries only the Resist flag.
                    skillActionResultsPool[i].isUsed = true;
					skillActionResultsPool[i].target = target;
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
                        // OneRandomBuff becomes a count of 1, and AllBuffs is stored as a count of
                        // 10.
                        if (buffsToRemove == BuffsToRemoveTypes.OneRandomBuff)
						{
							skillActionResultsPool[i].numBuffsToRemove = 1;
						}
						else
						{
							skillActionResultsPool[i].numBuffsToRemove = 10;
						}
                    }
                    return;
	            }
	        }
            UnityEngine.Debug.LogError("Failed to find free skillActionResultsPool entry");
        }
    }
}
