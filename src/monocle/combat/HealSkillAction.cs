/*
 * Describes and applies a heal sized as a percentage of maximum health. The percentage comes from
 * the heal curve at the skill level, and CalculateHealAmount chooses whose maximum health it
 * scales by from the targets setting and referenceHP. AddSkillActionToPool claims a free
 * skillActionResultsPool slot per target, checks heal immunity and resistance, and stores the
 * amount only when neither blocks it. GetSkillActionWarningsAtLevel adds a warning when the curve
 * yields a negative value.
 */
using jalvabex.prirovex.sharedcomponents.core;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class HealSkillAction : SkillAction
    {
        /// <summary>
        /// Whose maximum health a heal is measured against when the skill targets the party or
        /// other allies; saved in definitions by its enum name.
        /// </summary>
        public enum ReferenceHP
        {
            Self,
            Target
        }
        public ReferenceHP referenceHP;

        public HealSkillAction()
        {
			usedCurveTypes.Add(SkillCurveUsedTypes.HealPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.ProcPct);
			usedCurveTypes.Add(SkillCurveUsedTypes.Accumulator);
		}
		
		public static string SkillActionName 
		{
			get { return "healSkillAction"; }
		}

        public override string GetSkillActionName()
        {
            return SkillActionName;
        }

        protected override string BuildSkillActionString(int skillLevel)
        {
            // A zero or negative proc chance gives an empty description.
            if (GetProcPctAtSkillLevel(skillLevel) <= 0)
            {
                return string.Empty;
            }
			
			string messageKey = "kLang_SkillsDesc.HealSkillAction";
			List<string> replacements = new List<string>();
			replacements.Add(GetProcPctAtSkillLevel(skillLevel).ToString());
            replacements.Add(GetSkillTargetsString());
			
			// The raw curve value is shown, e.g. 25 for a heal of 25% of maximum health.
			double healPct = GetHealPctAtSkillLevel(skillLevel);
            replacements.Add(healPct.ToString());
			
			string accumulatorText = string.Empty;
			if (accumulatorType != AccumulatorTypes.Unused)
			{
				accumulatorText = "\nTODO - Add HealSkillAction accumulator Description";
			}

			return LocalizationManager.GetInstance().GetString (messageKey, replacements) 
				+ accumulatorText;
        }

		public override string GetSkillActionWarningsAtLevel(int skillLevel) 
		{
			string warningsString = base.GetSkillActionWarningsAtLevel(skillLevel);
			
			double healAmount = GetHealPctAtSkillLevel(skillLevel);
			// A negative curve value would lower health, so it is flagged for whoever checks the
			// skill data.
			if (healAmount < 0)
			{
				warningsString += " (****** Warning! Heal Skill Action does negative healing ******)\n";
			}
			
			return warningsString;
		}

        private double GetHealPctAtSkillLevel(int level)
        {
			if (string.IsNullOrEmpty (healPctLevelUpCurve) 
					|| healPctLevelUpCurve.Equals ("None")) 
			{
				return 0;
			}
			return owningSkill.GetCardDefinitionService ().
				GetCurveValueForSkillLevel (healPctLevelUpCurve, level);
        }
		
		public override void CopyWrapperDataToSkillActionDefinitionInfo()
        {
            base.CopyWrapperDataToSkillActionDefinitionInfo();
                        
            skillActionDefinitionInfo.skillActionName = GetSkillActionName();
            skillActionDefinitionInfo.referenceHP = referenceHP.ToString();
        }

        public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
        {
            base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);
            // The definition must hold a name matching a ReferenceHP member; Enum.Parse throws on
            // a null or unknown name.
            referenceHP = (ReferenceHP)(System.Enum.Parse(typeof(ReferenceHP), skillActionDefinitionInfo.referenceHP));
        }

        protected override int CalculateHealAmount(CombatCardState skillUser, CombatCardState target, double referenceAmount)
        {
            // Curve values are whole percentages, so 25 becomes 0.25 before scaling.
            double healPct = GetHealPctAtSkillLevel(currentSkillLevel) / 100;
            switch (targets)
			{
			// Self heals scale with the user's own maximum health regardless of referenceHP; e.g.
			// 0.25 × 401 = 100.25, truncated to 100.
			case Targets.Self:
				return (int)(healPct * skillUser.GetMaxHealth());
			case Targets.Party:
				if (referenceHP == ReferenceHP.Target)
				{
					return (int)(healPct * target.GetMaxHealth());
				}
				else
				{
					return (int)(healPct * skillUser.GetMaxHealth());
				}
			case Targets.OtherAllies:
				if (referenceHP == ReferenceHP.Target)
				{
					return (int)(healPct * target.GetMaxHealth());
				}
				else
				{
					return (int)(healPct * skillUser.GetMaxHealth());
				}
			// Any other targets setting heals 0.
			default:
				break;
			}
			return 0;
        }
		
		protected override void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target)
		{
			if (!DoesTargetHaveValidTags(target))
				return;
			
			for (int poolIndex = 0; poolIndex < skillActionResultsPool.Length; poolIndex++)
			{
				if (!skillActionResultsPool[poolIndex].isUsed)
				{
					skillActionResultsPool[poolIndex].isUsed = true;
					skillActionResultsPool[poolIndex].target = target;

                    bool canHeal = true;
					// Check if target is immune to healing (healblock) or that this target resists skill.
					if (target.HasThisOngoingEffect(SkillActionResult.SkillActionResultFlag.ImmuneToHealing))
					{
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\t\t" + target.GetNameForLog() + " is immune to Healing");
                        }
                        // A user with IgnoreHealImmunity heals anyway; only the log records it.
                        if (skillUser.HasThisOngoingEffect(SkillActionResult.SkillActionResultFlag.IgnoreHealImmunity))
                        {
                            if (combatManager.UseCombatLogString())
                            {
                                combatManager.AddToCombatLog("\t\t" + skillUser.GetNameForLog() + " ignores immunity to Healing");
                            }
                        }
                        else
                        {
                            skillActionResultsPool[poolIndex].damageResultFlag |= SkillActionResult.DamageResultFlag.Immune;
                            canHeal = false;
                        }
					}
                    // Resistance is checked even after immunity has blocked the heal, so both
                    // flags can end up set.
                    if (IsSkillActionResisted(skillUser, target))
                    {
                        skillActionResultsPool[poolIndex].damageResultFlag |= SkillActionResult.DamageResultFlag.Resist;
                        canHeal = false;
                    }

					// Only a heal that passes both checks advances the accumulator and stores the
					// amount and source; a blocked slot stays used with only its flags set here.
					if (canHeal)
					{
                        if (trackSuccessesForAccumulator)
                        {
                            owningSkill.AddToAccumulatorValue(1);
                        }
                        skillActionResultsPool[poolIndex].healAmount = CalculateHealAmount(skillUser, target, 0);
						skillActionResultsPool[poolIndex].skillActionSource = this;
					}
					return;
				}
			}
			Debug.LogError("Failed to find free skillActionResultsPool entry");
		}
		
	}
}
