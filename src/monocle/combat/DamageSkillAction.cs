using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    /// <summary>
    /// Shared miss, hit and crit damage roll for attack-type actions. Subclasses supply only the
    /// skill-level percentage.
    /// </summary>
    public abstract class DamageSkillAction : SkillAction
    {
        /// <summary>
        /// The name is stored as text in the definition data and read back with Enum.Parse, so
        /// renaming a member breaks existing data.
        /// </summary>
        public enum DerivedStatType
        {
            Normal = 0,
            Special = 1
        };

        public DamageSkillAction.DerivedStatType derivedStatType = DamageSkillAction.DerivedStatType.Normal;

        /// <summary>
        /// Written on every damage calculation, so it only describes the most recent target rolled.
        /// </summary>
        private SkillActionResult.DamageResultFlag damageResultFlag;

        public SkillActionResult.DamageResultFlag GetDamageResultFlags()
        {
            return damageResultFlag;
        }

        public override void CopyWrapperDataToSkillActionDefinitionInfo()
        {
            base.CopyWrapperDataToSkillActionDefinitionInfo();

            skillActionDefinitionInfo.derivedStatType = derivedStatType.ToString();
        }

        public override void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
        {
            base.PopulateFromSkillActionDefinitionInfo(myCombatManager, myOwningSkill, sadi);

            // Enum.Parse throws if the stored text is not a member name, for example when it is
            // empty or misspelt.
            derivedStatType = (DerivedStatType)System.Enum.Parse(typeof(DerivedStatType), skillActionDefinitionInfo.derivedStatType);

            //Initialize SkillActionResults
            for (int i = 0; i < skillActionResultsPool.Length; ++i)
            {
                if (skillActionResultsPool[i] == null)
                {
                    skillActionResultsPool[i] = new SkillActionResult();
                }
            }
        }

        /// <summary>
        /// Damage flow: roll once to get miss, crit or hit; subtract the target's defence after
        /// pierce; then scale by the skill-level percentage. Each call draws one random number,
        /// plus a second one only on a plain hit, so changing the call order changes every later
        /// roll in a seeded replay.
        /// </summary>
        protected override int CalculateDamageForTarget(CombatCardState skillUser, CombatCardState target)
        {
            float damage = 0;

            double evasion = 0;
            double evasionMax = 100;

            //Initialize all stats to 0
            float skillUserEvasion = 0;
            float skillUserAcc = 0;
            float targetDefense = 0;
            float skillUserPierce = 0;
            float targetCritRate = 0;
            float skillUserCritProtection = 0; ;

            // Flags accumulate with |= below, so they must start from None on every call.
            damageResultFlag = SkillActionResult.DamageResultFlag.None;//Reset the flags to none

            //retrieve the relevant defensive stats
            if (derivedStatType == DamageSkillAction.DerivedStatType.Normal)
            {
                //The normal attack will use normal attack as its base damage
                damage = skillUser.GetNormalAttackValueWithEquipmentAndOngoingEffects();

                //Get relevant evade and acc
                skillUserEvasion = target.GetNormalEvasionValueWithEquipmentAndOngoingEffects();
                skillUserAcc = skillUser.GetNormalAccuracyValueWithEquipmentAndOngoingEffects();
                targetDefense = target.GetNormalDefenseValueWithEquipmentAndOngoingEffects();
                skillUserPierce = skillUser.GetNormalPierceValueWithEquipmentAndOngoingEffects();
                targetCritRate = target.GetNormalCritRateValueWithEquipmentAndOngoingEffects();
                skillUserCritProtection = skillUser.GetNormalCritProtectionValueWithEquipmentAndOngoingEffects();
            }
            else
            {
                //The special attack will use special attack as its base damage
                damage = skillUser.GetSpecialAttackValueWithEquipmentAndOngoingEffects();

                //Get relevant evade and acc
                skillUserEvasion = target.GetSpecialEvasionValueWithEquipmentAndOngoingEffects();
                skillUserAcc = skillUser.GetSpecialAccuracyValueWithEquipmentAndOngoingEffects();
                targetDefense = target.GetSpecialDefenseValueWithEquipmentAndOngoingEffects();
                skillUserPierce = skillUser.GetSpecialPierceValueWithEquipmentAndOngoingEffects();
                targetCritRate = target.GetSpecialCritRateValueWithEquipmentAndOngoingEffects();
                skillUserCritProtection = skillUser.GetSpecialCritProtectionValueWithEquipmentAndOngoingEffects();
            }

            // Miss threshold, as a percentage. Example: evasion 30 and accuracy 10 give 20, so a
            // roll of 20.00 or lower misses.
            evasion = Mathf.Max(0, skillUserEvasion - skillUserAcc); //Evasion is reduced by accuracy, with a minimum of 0
            // Crit threshold. Example: crit rate 15 and crit protection 5 give 100 - 10 = 90, so a
            // roll of 90.00 or higher crits. The gap between the miss and crit thresholds is the
            // hit band.
            evasionMax = 100 - Mathf.Max(0,(targetCritRate - skillUserCritProtection));//Crit rate capped at 100, and is reduced by crit protection. To gain 100% crit, a skillUser could remove all crit protection.

            // The modulo keeps the roll in 0..9999, which the next line turns into 0.00..99.99.
            int randomRoll = Mathf.Abs(combatManager.GetNextRandomNumber()) % 10000; //number between 0-9999
            float randomRollPercent = randomRoll / 100.0f; //convert this roll to a percent chance.

            if (combatManager.UseCombatLogString())
            {
                combatLogString.Length = 0;
                combatLogString.AppendFormat("\n\t****** Roll to Hit vs {0}", target.GetNameForLog());
                combatLogString.AppendFormat("\n\tMissRange:{0:F} CritRange:{1:F} Rolls:{2:F}", evasion, evasionMax, randomRollPercent);

                combatManager.AddToCombatLog(combatLogString.ToString());
            }

            // Example: defence 50 and pierce 20 leave 30 to subtract. If pierce is 60 the result
            // floors at 0, so pierce never adds damage.
            float targetDefenseReduced = Mathf.Max(0.0f, targetDefense - skillUserPierce);//Defense capped at 0, reduced by Skill-User's Pierce. Positive defense stats increases damage taken.
            bool exposed = false;
            if (target.HasOngoingExposedEffect())
            {
                exposed = true;
            }

            //determine if roll is miss, hit or crit
            if (randomRollPercent <= evasion) //evasion value against a roll between 0 & 99, determines miss if roll is less than value
            {
                damageResultFlag |= SkillActionResult.DamageResultFlag.Dodge;
                if (combatManager.UseCombatLogString())
                {
                    combatManager.AddToCombatLog("\tMiss!");
                }
                damage = 0;
            }
            else if (randomRollPercent >= evasionMax || exposed)
            {
                //Player got guaranteed crit from their exposed effect
                damageResultFlag |= SkillActionResult.DamageResultFlag.Critical;
                // Example: attack 100 with a multiplier of 1.5 gives 150, and minus defence 30
                // leaves 120.
                float originalX = damage * skillUser.GetCriticalMultiplier();
                float x = originalX;
                x -= targetDefenseReduced;

                //Because critical hits have a minimum of 0 damage, it will always register as a defended attack, if the AmountAfterEverythingIsTaken is less-than-equal to 0
                if (x <= 0 || Mathf.Approximately(x, Mathf.Epsilon))
                {
                    damageResultFlag |= SkillActionResult.DamageResultFlag.Defend;
                }

                if (combatManager.UseCombatLogString())
                {
                    combatLogString.Length = 0;
                    if (exposed)
                    {
                        combatLogString.AppendFormat("\t<color=\"yellow\">Exposed Crit!</color>\n");
                    }
                    else
                    {
                        combatLogString.AppendFormat("\t<color=\"yellow\">Crit!</color>\n");
                    }
                    combatLogString.AppendFormat("\tDamage({0}) * CritMultiplier({1}) - Defense({2}) = {3}", damage, skillUser.GetCriticalMultiplier(), targetDefenseReduced, x);
                    combatManager.AddToCombatLog(combatLogString.ToString());
                }

                damage = x;
            }
            else //if it is not a miss or a critical - it is a hit.
            {
                //random roll a damage plus or minus 2%
                int randomRoll2 = (combatManager.GetNextRandomNumber()) % 200; //number between -199 , 199
                // Example: a roll of 150 gives 0.015. Attack 100 then adds 1.5 damage, so the
                // spread is just under ±2%.
                float randomRoll2Float = randomRoll2 / 10000.0f; //convert this roll to + or -2% X attack as a float.

                float randomRoll2Damage = damage * randomRoll2Float;
                float x = damage + randomRoll2Damage;
                x -= targetDefenseReduced;

                //Because hits have a minimum of 0 damage, it will always register as a defended attack, if the AmountAfterEverythingIsTaken is less-than-equal to 0
                if (x <= 0 || Mathf.Approximately(x, Mathf.Epsilon))
                {
                    damageResultFlag |= SkillActionResult.DamageResultFlag.Defend;
                }

                if (combatManager.UseCombatLogString())
                {
                    combatLogString.Length = 0;
                    combatLogString.AppendFormat("\tHit!\n");
                    combatLogString.AppendFormat("\tDamage({0}) + Rand2%({1}) - Defense({2}) = {3}", damage, randomRoll2Damage, targetDefenseReduced, x);
                    combatManager.AddToCombatLog(combatLogString.ToString());
                }
                damage = x;
            }

            //The owning skills skill-level usually affects how much the damage output will be.
            float derivedStatollPct = (float)GetDerivedStatPctAtSkillLevel(currentSkillLevel);
            float multipler = derivedStatollPct / 100;
            damage *= multipler;

            if (combatManager.UseCombatLogString())
            {
                combatLogString.Length = 0;
                combatLogString.AppendFormat("\tGetDerivedStatPctAtSkillLevel {0}% changes damage to {1}", derivedStatollPct, damage);
                combatManager.AddToCombatLog(combatLogString.ToString());
            }

            // The cast truncates toward zero, so 96.9 becomes 96.
            return (int)damage;
        }

        protected abstract double GetDerivedStatPctAtSkillLevel(int level);
    }
}
