/*
 * Implements a skill action that clears one result flag, flagToRemove, from each valid target that
 * does not resist. The flag is saved in the definition info by member name and parsed back on
 * population. AddSkillActionToPool writes it to one free pool entry per target as
 * skillActionResultFlagToRemove.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
    public class RemoveFlagSkillAction : SkillAction
    { 
        /// <summary>
        /// Its member name also fills the third placeholder of the description.
        /// </summary>
        public SkillActionResult.SkillActionResultFlag flagToRemove;

		public RemoveFlagSkillAction()
        {
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
        }

        public static string SkillActionName
        {
           get { return "removeFlagSkillAction"; }
        }
        
        public override string GetSkillActionName()
        {
            return SkillActionName;
        }
    
        /// <summary>
        /// Returns empty when the proc chance is zero or less, which leaves the action out of the
        /// description.
        /// </summary>
        override protected string BuildSkillActionString(int skillLevel)
        {
			if (GetProcPctAtSkillLevel(skillLevel) <=0)
			{
				return String.Empty;
			}
			
			string locKey = "kLang_SkillsDesc.removeFlagSkillAction";
			List<string> locParams = new List<string>();
			locParams.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			locParams.Add (GetSkillTargetsString ());
			locParams.Add (flagToRemove.ToString ());
			
			string acc = "";
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				acc ="\nTODO - Add RemoveFlagSkillAction accumulator Description";
			}
			return LocalizationManager.GetInstance().GetString(locKey, locParams) + acc;
        }
		
		public override void CopyWrapperDataToSkillActionDefinitionInfo ()
		{
			base.CopyWrapperDataToSkillActionDefinitionInfo ();
			skillActionDefinitionInfo.skillActionName = GetSkillActionName();
			skillActionDefinitionInfo.flagToRemove = flagToRemove.ToString();
		}
		
		public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
			// There is no null check here, so the stored name must be a SkillActionResultFlag
			// member name or Enum.Parse throws.
			flagToRemove = 	(SkillActionResult.SkillActionResultFlag)System.Enum.Parse(typeof(SkillActionResult.SkillActionResultFlag), skillActionDefinitionInfo.flagToRemove);
		}

        override protected void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
        {
            //if target isn't valid skip this target
            if (!DoesTargetHaveValidTags(target))
            {
                return;
            }
            // Scans for the first entry not yet marked used; with none free, control falls through
            // to the error log.
            for (int i = 0; i < skillActionResultsPool.Length;i++)
	        {
	            if (!skillActionResultsPool[i].isUsed)
	            {
                    // The entry is claimed before the resist check, so even a resisted target uses
                    // one.
                    skillActionResultsPool[i].isUsed = true;
					skillActionResultsPool[i].target = target;
                    // Cleared on a resist, so a resisted target gets the Resist flag but no flag
                    // removal and no accumulator count.
                    var useAction = true;
					if (IsSkillActionResisted(skillUser, target))
					{
						skillActionResultsPool[i].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
                        useAction = false;
					}
                    if (useAction)
                    {
                        if (trackSuccessesForAccumulator)
                        {
                            owningSkill.AddToAccumulatorValue(1);
                        }
                        skillActionResultsPool[i].skillActionResultFlagToRemove = flagToRemove;
					}
                    return;
	            }
	        }
            UnityEngine.Debug.LogError("Failed to find free skillActionResultsPool entry");
        }
   }
}
