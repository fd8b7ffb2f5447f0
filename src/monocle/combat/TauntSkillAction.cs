/*
 * Implements a skill action that applies a taunt, with a duration from the skill's duration curve,
 * to the skill user for each valid target it resolves against. BuildSkillActionString adds a
 * singular or plural turn count to the description, and GetSkillActionWarningsAtLevel flags
 * configurations that aim the action at enemies. PopulateFromSkillActionDefinitionInfo fills any
 * null pool slots so that AddSkillActionToPool can read each entry's isUsed flag.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
    public class TauntSkillAction : SkillAction
    { 
		public TauntSkillAction()
		{
			usedCurveTypes.Add(SkillCurveUsedTypes.Duration);	
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
		}
		
		
        public static string SkillActionName
        {
           get { return "tauntSkillAction"; }
        }
        
        public override string GetSkillActionName()
        {
            return SkillActionName;
        }
    
        /// <summary>
        /// No turn suffix is added when the duration is 0 or less. Exactly 1 uses the ForTurn key
        /// and anything greater uses ForTurns, each given the number.
        /// </summary>
        override protected string BuildSkillActionString(int skillLevel)
        {
			if (GetProcPctAtSkillLevel(skillLevel) <=0.0)
			{
				return String.Empty;
			}
			string myDurationString = string.Empty;
			string locKey = "kLang_SkillsDesc.TauntSkillAction";
			List<string> locParams = new List<string>();
			locParams.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
			locParams.Add(GetSkillTargetsString());
			
			myDurationString = LocalizationManager.GetInstance().GetString(locKey, locParams);
			
			if (GetDurationAtSkillLevel(skillLevel) > 0 )
			{
				List<string> myDurParams = new List<string>();
				int myDurationAmount = GetDurationAtSkillLevel(skillLevel);
				myDurParams.Add(myDurationAmount.ToString());
				if (myDurationAmount == 1)
				{
					myDurationString += LocalizationManager.GetInstance().GetString("kLang_SkillsDesc.ForTurn", myDurParams);
				}
				else
				{
					myDurationString += LocalizationManager.GetInstance().GetString("kLang_SkillsDesc.ForTurns", myDurParams);
				}
			}
			
			string acc = "";
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				acc ="\nTODO - Add TauntSkillAction accumulator Description";
			}
			return myDurationString + acc;
        }
        /// <summary>
        /// Appends a warning to the base warnings when targets is TargetEnemy, OneRandomEnemy or
        /// AllEnemies; other target modes add nothing.
        /// </summary>
        public override string GetSkillActionWarningsAtLevel(int skillLevel) 
		{
			string warningString = base.GetSkillActionWarningsAtLevel(skillLevel);
			
			if (targets == Targets.TargetEnemy || targets == Targets.OneRandomEnemy || targets == Targets.AllEnemies)
			{
				warningString += " (****** Warning! Taunt Skill Action targets an enemy ******)\n";
			}
			
			return warningString;
		}

		/// <summary>
		/// Truncates the curve value toward zero; an empty or "None" curve name gives 0.
		/// </summary>
		private int GetDurationAtSkillLevel (int level)
		{
			if (string.IsNullOrEmpty (durationLevelUpCurve) || durationLevelUpCurve.Equals ("None")) {
				return 0;
			}
			return (int)owningSkill.GetCardDefinitionService ().GetCurveValueForSkillLevel (durationLevelUpCurve, level);
		}
		
		public override void CopyWrapperDataToSkillActionDefinitionInfo ()
		{
			base.CopyWrapperDataToSkillActionDefinitionInfo ();
			skillActionDefinitionInfo.skillActionName = GetSkillActionName();
		}
		
		public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
		
			// Runs after the base populate so every slot holds an object before
			// AddSkillActionToPool reads it.
			for (int i = 0; i < skillActionResultsPool.Length;i++)
	        {
	            if (skillActionResultsPool[i] == null)
	            {
	                skillActionResultsPool[i] = new SkillActionResult();
	            }
	        }
		}

        override protected void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
        {
            //if target isn't valid skip this target
            if (!DoesTargetHaveValidTags(target))
            {
                return;
            }
            // Each valid target claims its own entry, so several targets give several taunt
            // entries on the skill user.
            for (int i = 0; i < skillActionResultsPool.Length;i++)
	        {
	            if (!skillActionResultsPool[i].isUsed)
	            {
					skillActionResultsPool[i].target = skillUser; //We always apply the taunt to the skillUser
					skillActionResultsPool[i].isUsed = true;
					// Resistance is checked against the chosen target, even though the entry is
					// written for the skill user.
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
						skillActionResultsPool[i].duration = GetDurationAtSkillLevel(currentSkillLevel);

						// hasDuration is set to true even when the duration curve gives 0.
						skillActionResultsPool[i].hasDuration = true;
						skillActionResultsPool[i].skillActionResultFlag = SkillActionResult.SkillActionResultFlag.Taunt;
					}
                    return;
	            }
	        }
            UnityEngine.Debug.LogError("Failed to find free skillActionResultsPool entry");
        }
	}
}
