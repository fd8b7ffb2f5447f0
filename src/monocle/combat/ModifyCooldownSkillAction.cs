/*
 * Implements a skill action that changes a target's cooldown by an integer amount taken from the
 * skill's cooldown curve plus any accumulator bonus. AddSkillActionToPool records that amount in
 * one free pool entry per valid target, and BuildSkillActionString describes it for a skill level.
 * Resistance only blocks changes greater than zero; a change of zero or less is applied even when
 * the target resists.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	//Changes Cooldown for a skill that has specified a curve for determining the skillLevel CooldownChange amount
    public class ModifyCooldownSkillAction : SkillAction
    { 
		/// <summary>
		/// Lists the curve kinds this action reads: proc chance, cooldown change and accumulator.
		/// </summary>
		public ModifyCooldownSkillAction()
        {
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
            usedCurveTypes.Add(SkillCurveUsedTypes.ModifyCooldown);
            usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);


        }
        
        public static string SkillActionName
        {
           get { return "modifyCooldownSkillAction"; }
        }

        public override string GetSkillActionName()
        {
            return SkillActionName;
        }

        public override bool ResistanceCanBlockProc()
        {
            return true;
        }

        /// <summary>
        /// Returns empty when the proc chance is zero or less; otherwise fills proc chance, targets
        /// and cooldown change, in that order.
        /// </summary>
        protected override string BuildSkillActionString(int skillLevel)
        {
            if (GetProcPctAtSkillLevel(skillLevel) <= 0)
            {
                return string.Empty;
            }
            string locKey = "kLang_SkillsDesc.ModifyCooldownSkillAction";
            List<string> locParams = new List<string>();
            locParams.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
            locParams.Add(GetSkillTargetsString());
            locParams.Add(GetCooldownChangeAtSkillLevel(skillLevel).ToString());
         

            string acc = "";
            if (accumulatorType != AccumulatorTypes.Unused)
            {
                acc = "\nTODO - Add ModifyCooldownSkillAction accumulator Description";
            }
            return LocalizationManager.GetInstance().GetString(locKey, locParams) + acc;
        }

		/// <summary>
		/// Truncates both the curve value and the accumulator amount to int before adding, so a
		/// curve value of 2.7 and an accumulator amount of 1.9 give 2 + 1 = 3. An empty or "None"
		/// curve name contributes 0, leaving only the accumulator amount.
		/// </summary>
		private int GetCooldownChangeAtSkillLevel (int level)
		{
			int myCalcCooldownAmount = 0;
			if (!string.IsNullOrEmpty (modifyCooldownLevelUpCurve) && !modifyCooldownLevelUpCurve.Equals ("None")) {
				myCalcCooldownAmount = (int)owningSkill.GetCardDefinitionService ().GetCurveValueForSkillLevel (modifyCooldownLevelUpCurve, level);
			}
			
			int accScaledAmount = (int)GetAccumulatorAddAmountAtSkillLevel(level);
			
			if (accScaledAmount != 0)
			{
				if (combatManager.UseCombatLogString())
				{
					// combatLogString is shared, so it is cleared before formatting.
					combatLogString.Length = 0;
					combatLogString.AppendFormat("\tAccumulatorType increases GetCooldownChangeAtSkillLevel by {0}", accScaledAmount);
					combatManager.AddToCombatLog(combatLogString.ToString ());
				}
				myCalcCooldownAmount += accScaledAmount;
			}
			
			return myCalcCooldownAmount;
		}
		
		public override void CopyWrapperDataToSkillActionDefinitionInfo ()
		{
			base.CopyWrapperDataToSkillActionDefinitionInfo ();
			skillActionDefinitionInfo.skillActionName = GetSkillActionName();
		}
		
		public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
		}

        /// <summary>
        /// Claims the first free pool entry for each target with valid tags and logs an error when
        /// none is free.
        /// </summary>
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
					// Computed before the resist check because the resist branch depends on its
					// sign.
					int myCooldownChange = GetCooldownChangeAtSkillLevel(currentSkillLevel);

					if (IsSkillActionResisted(skillUser, target))
                    {
						// A positive change is blocked by resistance and flagged as a resist, and
						// cooldownChange stays unset.
						if (myCooldownChange > 0)
						{
							skillActionResultsPool[i].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
						}
						else
                        {
                            // A change of 0 or less ignores the resist: it still counts toward the
                            // accumulator and is applied.
                            if (trackSuccessesForAccumulator)
                            {
                                owningSkill.AddToAccumulatorValue(1);
                            }
                            skillActionResultsPool[i].cooldownChange = myCooldownChange;
                        }
                    }
					else
					{
						if (trackSuccessesForAccumulator)
						{
							owningSkill.AddToAccumulatorValue(1);
						}
						skillActionResultsPool[i].cooldownChange = myCooldownChange;
					}
	                return;
	            }
	        }
            UnityEngine.Debug.LogError("Failed to find free skillActionResultsPool entry");
        }
   }
}
