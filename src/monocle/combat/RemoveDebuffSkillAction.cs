/*
 * Implements a skill action that removes debuffs from targets, either one at random or all of
 * them, as set by debuffsToRemove. The mode is saved by name in the definition info and parsed
 * back on population. WillSkillActionHaveAnyEffect checks the skill user's ongoing effects for a
 * stat-lowering one. AddSkillActionToPool writes a debuff count to one free pool entry per valid,
 * unresisted target, raising the single-debuff count by any accumulator amount.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class RemoveDebuffSkillAction : SkillAction
    {
		//At this time we will support one or all debuffs.
		public enum DebuffsToRemoveTypes
    	{
    		OneRandomDebuff,
    		AllDebuffs
    	}
    	/// <summary>
    	/// Holds OneRandomDebuff, the first member, on a new instance until a saved name is parsed
    	/// into it.
    	/// </summary>
    	public DebuffsToRemoveTypes debuffsToRemove;

        public RemoveDebuffSkillAction()
		{
			usedCurveTypes.Add (SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add (SkillCurveUsedTypes.Accumulator);
		}
		
        public static string SkillActionName
        {
           get { return "removeDebuffSkillAction"; }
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
			
			string locKey = "kLang_SkillsDesc.RemoveDebuffSkillAction";
			List<string> locParams = new List<string>();
			locParams.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
            // The label key is built from the enum member name, so each member needs a matching
            // localization entry.
            locParams.Add(LocalizationManager.GetInstance().GetString("kLang_SkillsDesc_RemoveDebuffTypes." + debuffsToRemove.ToString()));
			locParams.Add (GetSkillTargetsString ());
			
			string acc = "";
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				acc ="\nTODO - Add RemoveDebuffSkillAction accumulator Description";
			}
			return LocalizationManager.GetInstance().GetString(locKey, locParams) + acc;
        }
		
		public override void CopyWrapperDataToSkillActionDefinitionInfo ()
		{
			base.CopyWrapperDataToSkillActionDefinitionInfo ();
			skillActionDefinitionInfo.skillActionName = GetSkillActionName();
            skillActionDefinitionInfo.debuffsToRemove = debuffsToRemove.ToString();
		}
		
		public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
            // Null leaves the current mode; an unknown name makes Enum.Parse throw.
            if (skillActionDefinitionInfo.debuffsToRemove != null)
			{
                debuffsToRemove = (DebuffsToRemoveTypes)System.Enum.Parse(typeof(DebuffsToRemoveTypes), skillActionDefinitionInfo.debuffsToRemove);
			}
		}

		/// <summary>
		/// Returns true on the first used ongoing effect on the skill user that targets a buff stat
		/// and has a negative flat or percentage amount, for example a statAddAmount of -5. With no
		/// such effect, including an empty array, it returns false.
		/// </summary>
		public override bool WillSkillActionHaveAnyEffect(CombatCardState skillUser)
		{
			//Test if activeSkillActionEffects target is valid at all
			for (int i=0; i < skillUser.ongoingSkillActionEffects.Length;i++)
			{
				if (skillUser.ongoingSkillActionEffects[i].isUsed)
				{
					if	(	skillUser.ongoingSkillActionEffects[i].affectedBuffStat != BuffStats.None
						&&	(skillUser.ongoingSkillActionEffects[i].statAddAmount < 0 || skillUser.ongoingSkillActionEffects[i].statAddPctAmount < 0))
					{
						return true;
					}
				}
			}
			return false;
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
					skillActionResultsPool[i].isUsed = true;
					skillActionResultsPool[i].target = target;
					// A resisted target keeps its claimed entry with only the Resist flag and does
					// not count toward the accumulator.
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
                        // Only the single-debuff mode is scaled by the accumulator: an accumulator
                        // amount of 2 raises the count from 1 to 3, while AllDebuffs always
                        // records 10.
                        if (debuffsToRemove == DebuffsToRemoveTypes.OneRandomDebuff)
						{
							skillActionResultsPool[i].numDebuffsToRemove = 1;

                            int accAddValue = GetAccumulatorAddAmount(currentSkillLevel);
                            if (accAddValue != 0)
                            {
                                if (combatManager.UseCombatLogString())
                                {
                                    // The shared log builder is cleared before reuse.
                                    combatLogString.Length = 0;
                                    combatLogString.AppendFormat("\tAccumulatorType increases RemoveDebuffSkillAction by {0}", accAddValue);
                                    combatManager.AddToCombatLog(combatLogString.ToString ());
                                }
                                skillActionResultsPool[i].numDebuffsToRemove += accAddValue;
                            }
						}
						else
						{
							skillActionResultsPool[i].numDebuffsToRemove = 10;
						}
                    }
                    return;
	            }
	        }
            UnityEngine.Debug.LogError("Failed to find free skillActionResultsPool entry");
	    }
    }
}
