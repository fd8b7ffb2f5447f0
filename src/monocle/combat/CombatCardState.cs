/*
 * Holds the live combat state of one card: its health, a recoverable-health pool, its turn meter,
 * its skills with their cooldowns, and a fixed pool of ongoing-effect slots. PrepareforCombat sets
 * the services, level and counters that CreateSkills reads. CreateSkills builds one child
 * GameObject with a Skill component per skill definition and allocates the effect slots. During
 * combat, ApplySkillActionResult either stores a timed result in a free slot or applies it at
 * once. ProcessOngoingEffects ticks durations and damage over time, and ClearExpiredOngoingEffects
 * frees the spent slots. Damage, healing, tag-ins and skill use are reported to the CombatManager,
 * which also receives any triggered skills queued here.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text; 

namespace jalvabex.prirovex.monocle.combat
{
    /// <summary>
    /// A MonoBehaviour, so that CreateSkills can attach each Skill as a child GameObject under this
    /// card's transform.
    /// </summary>
    public class CombatCardState : MonoBehaviour
    {
        /// <summary>
        /// The side the card fights for; it is printed in every GetNameForLog line.
        /// </summary>
        public enum CardOwnerTypes
        {
            Player,
            Enemy
        }

        /// <summary>
        /// The length of ongoingSkillActionEffects; the field initializer reads it when it creates
        /// the array. Once no slot can merge an effect and all slots are in use, AddOngoingEffect
        /// logs an error and drops the new effect.
        /// </summary>
        private static int MAX_FLAGS = 20; 

        /// <summary>
        /// Set only by PrepareforCombat; logging, trigger queuing and random numbers all go through
        /// it.
        /// </summary>
        private CombatManager combatManager;
        /// <summary>
        /// Set by PrepareforCombat and read by CreateSkills, so CreateSkills needs a prior
        /// PrepareforCombat call.
        /// </summary>
        private CardRulesService cardRulesService = null;
        private CardDefinitionService cardDefinitionService = null;

        /// <summary>
        /// Copied from the index argument of PrepareforCombat and shown in brackets in log names.
        /// </summary>
        public int combatantIndex;
        public int stageIndex;
        public CardDefinitionInfo cardDefinitionInfo;
        public CardStateInfo cardStateInfo;

        /// <summary>
        /// A float, so the 1%-of-max steps of HealRecoverableDamage can add up. IsAlive means
        /// health above 0. TakeDamage clamps health to 0 on death, and HealDamage caps it at
        /// GetMaxHealth.
        /// </summary>
        public float health;
        /// <summary>
        /// TakeDamage grows this pool by a rules-defined share of each hit, and
        /// HealRecoverableDamage moves it back into health. HealDamage trims it so that health plus
        /// this pool never exceeds max health.
        /// </summary>
        private float recoverableHealth;
        /// <summary>
        /// Set by HealDamage when a heal takes health from 0 or below to above 0, and cleared by
        /// any other heal.
        /// </summary>
        private bool isResurrecting;

        // do we have skills with on death triggers
        private bool hasOnDeathSkillsWaitingToResolve;

        /// <summary>
        /// The damage figure passed to the last TakeDamage call on a living card, before any
        /// clamping.
        /// </summary>
        private int lastRawDamageAmountTaken;
        /// <summary>
        /// The last figure passed to HealDamage, or the missing health that HealAllDamage restored.
        /// </summary>
        private int lastRawHealingAmountTaken;

        public CardOwnerTypes cardOwner;
        public bool hasMoved;
        /// <summary>
        /// This class only ever sets it to true, in IncrementTurnMeter, once the meter reaches
        /// maxTurnMeter.
        /// </summary>
        public bool canLeaveTagArea;

        /// <summary>
        /// Stays -1 until PrepareforCombat sets it to 0; DecrementTurnMeter adds one each time a
        /// full meter is spent.
        /// </summary>
        public int turnsTaken = -1;

        public CombatCardState lastCardITaggedWith;

        public int turnMeter;       // how close are they to their next turn
        public int maxTurnMeter;    // the turn meter value at which they take their turn

        /// <summary>
        /// A flag the caller sets through InitialEffectsHaveBeenApplied and reads through
        /// HasAppliedInitialEffects; PrepareforCombat resets it.
        /// </summary>
        private bool hasAppliedInitialEffects;
        /// <summary>
        /// Makes UseEnvironmentSkill run only once, until PrepareforCombat or
        /// ClearAllOngoingEffects clears it.
        /// </summary>
        private bool hasUsedEnvironmentSkill;

        /// <summary>
        /// A one-shot flag. The next DecrementTurnMeter call spends no meter unless the call is due
        /// to a stun, and that call always clears the flag.
        /// </summary>
        private bool useSkillWithoutUsingTurnMeter;

        private int cardLevel;   // Card Level
        private int cardEvoLevel;   //There is always an evo level

        /// <summary>
        /// Becomes true only in UseLeaderSkill, and only when the card has a leader skill.
        /// </summary>
        private bool isPartyLeader;
        public bool isBorrowed;   // Set from outside to make certain behaviors different

        public bool iJustTaggedIn;          // on tagging in we only use basic attacks
        /// <summary>
        /// Set when UseSkill is asked to run a skill other than an on-death skill on a dead card.
        /// </summary>
        public bool errorInCombat;

        // lists of skills
        private List<UniqueSkill> uniqueSkillsList = new List<UniqueSkill>();       // just unique
        /// <summary>
        /// Every skill built by CreateSkills, locked or not, in definition order; trigger handlers
        /// and log output walk this order.
        /// </summary>
        private List<Skill> wholeskillsList = new List<Skill>();            // all of them cooldown or not
        /// <summary>
        /// ResetSkills fills it with every manual-type skill. UseSkill removes a skill when the
        /// skill goes on cooldown, and ModifyCooldownTimes appends it at the end when the cooldown
        /// runs out, so indices shift during a fight.
        /// </summary>
        private List<Skill> manualskillsList = new List<Skill>();           // not on cooldown, but may not be available for preferences
        /// <summary>
        /// A scratch list that UpdateManualSkillsListExcludingProhibitions rebuilds just before
        /// each random pick.
        /// </summary>
        private List<Skill> manualskillsListExcludingProhibitions = new List<Skill>();
        /// <summary>
        /// Remaining cooldown per skill. A skill is on cooldown exactly while it is a key here, and
        /// GetCooldownTime returns 0 for any skill that is not.
        /// </summary>
        private Dictionary<Skill, int> skillCooldownList = new Dictionary<Skill, int>();

        /// <summary>
        /// Filled by CreateSkills; if several skills are of leader type, it logs an error and keeps
        /// the last one. The environment skill below is handled the same way.
        /// </summary>
        private LeaderSkill leaderSkill;
        private EnvironmentSkill environmentSkill;

        /// <summary>
        /// Holds the results returned by the most recent TriggerSkill call in UseSkill.
        /// </summary>
        private List<SkillActionResult> skillActionResultsTriggeredList;
        /// <summary>
        /// A fixed pool of effect slots. A slot counts as active only while its isUsed is set, and
        /// Reset or clearing isUsed frees it. The entries stay null until CreateSkills allocates
        /// them, and most scans below dereference the slots without a null check.
        /// </summary>
        public SkillActionResult[] ongoingSkillActionEffects = new SkillActionResult[MAX_FLAGS];

        /// <summary>
        /// Log names get their own builder, so GetNameForLog can be called while statsString is
        /// being filled (as in AddOngoingEffect) without overwriting that text.
        /// </summary>
        private StringBuilder nameString = new StringBuilder(200);
        private StringBuilder statsString = new StringBuilder(200);

        public CombatCardState()
        {
        }

        /// <summary>
        /// Binds the services and state, resets turn, flag and effect counters, sets skill levels,
        /// heals to full and rebuilds the manual skill list. On the first call the skill list is
        /// empty and the slots are null, because CreateSkills has not run yet. If the card state
        /// stores no skill levels, each unlocked skill is raised to the maximum allowed at the
        /// card's level only when useMaxAllowedSkillsIfNotSet is true; otherwise the skill keeps
        /// its current level.
        /// </summary>
        public void PrepareforCombat(CombatManager cm, CardDefinitionService cds, CardRulesService cardRules, CardOwnerTypes owner, int turnMax, int index, CardStateInfo csi, bool useMaxAllowedSkillsIfNotSet)
        {           
            combatantIndex = index;
            cardRulesService = cardRules;
            cardDefinitionService = cds;
            combatManager = cm;
            cardDefinitionInfo = csi.cardDefinitionInfo;
            cardStateInfo = csi;

            cardLevel = csi.level;
            cardEvoLevel = csi.evoLevel;

            cardOwner = owner;                        
            hasMoved = false;
            turnMeter = 0;
            turnsTaken = 0;
            maxTurnMeter = turnMax;
            useSkillWithoutUsingTurnMeter = false;
            hasAppliedInitialEffects = false;
            hasUsedEnvironmentSkill = false;
            isPartyLeader = false;            
            errorInCombat = false;

            lastCardITaggedWith = null;

            // All cooldowns are dropped here, so the ResetSkills call at the end puts every manual
            // skill back into the manual list.
            skillCooldownList.Clear();

            // The null check is needed because the slots exist only after CreateSkills; on a later
            // preparation each used slot is freed by Reset.
            for (int i = 0; i < MAX_FLAGS; i++)
            {
                if (ongoingSkillActionEffects[i] != null)
                {
                    ongoingSkillActionEffects[i].Reset();
                }
            }

            // Locked skills are skipped and keep whatever level they already had.
            for (int j = 0; j < wholeskillsList.Count; j++)
            {
                Skill theSkill = wholeskillsList[j];
                if (theSkill.IsSkillUnlocked())
                {
                    int maxSkillLevel = cardRulesService.GetMaxSkillLevelAtCharacterLevel(theSkill.GetSkillDefinitionInfo(), cardLevel);                   

                    if (cardStateInfo.skillLevels == null)
                    {                        
                        if (useMaxAllowedSkillsIfNotSet)
                        {                        
                            theSkill.SetSkillLevel(maxSkillLevel);                            
                        }
                    }
                    else
                    {
                        theSkill.SetSkillLevel(cardStateInfo.GetSkillLevel(theSkill.GetSkillDefinitionInfo()));
                    }
                }
            }

            // HealAllDamage reads GetMaxHealth through cardStateInfo, so it must run after
            // cardStateInfo is assigned above; it also empties the recoverable pool.
            HealAllDamage();

            ResetSkills();
        }

        /// <summary>
        /// Resets every skill and rebuilds the manual list from scratch in definition order. It
        /// does not touch skillCooldownList, so a skill still on cooldown would return to the
        /// manual list anyway; PrepareforCombat clears the cooldowns first.
        /// </summary>
        public void ResetSkills()
        {
            manualskillsList.Clear();

            foreach (Skill skill in wholeskillsList)
            {
                skill.Reset();
                if (skill.IsManualType())
                {                    
                    manualskillsList.Add(skill);                    
                }
            }
        }

        public CombatManager GetCombatManager()
        {
            return combatManager;
        }

        /// <summary>
        /// For each skill definition, creates a named child GameObject, lets
        /// Skill.AddSkillComponent attach the matching component, and records the skill's unlock
        /// state and data. It then sorts out the leader, unique and environment skills, allocates
        /// fresh effect slots and rebuilds the manual list. It reads cardRulesService, cardLevel,
        /// combatManager and cardStateInfo, which PrepareforCombat sets.
        /// </summary>
        public void CreateSkills()
        {
            wholeskillsList.Clear();

            for (int i = 0; i < cardDefinitionInfo.skillsList.Count; i++)
            {
                SkillDefinitionInfo skillInfo = cardDefinitionInfo.skillsList[i];
                GameObject go = new GameObject();
                go.name = skillInfo.skillName;
                go.transform.SetParent(this.gameObject.transform);

                Skill skill = Skill.AddSkillComponent(skillInfo, go);
                // The rules service decides the unlock state here, once, from the card state at
                // creation time.
                skill.SetCombatCardState(this, cardRulesService.IsSkillUnlockedForCard(skillInfo, cardStateInfo));
                skill.PopulateFromSkillDefinitionInfo(this.combatManager, skillInfo, cardDefinitionService);

                if (skill.IsSkillUnlocked())
                {
                    int maxSkillLevel = cardRulesService.GetMaxSkillLevelAtCharacterLevel(skillInfo, cardLevel);
                    
                    // Unlike PrepareforCombat, missing skill levels here always mean the maximum
                    // level allowed at the card's level.
                    if(cardStateInfo == null || cardStateInfo.skillLevels == null)
                    {                        
                        skill.SetSkillLevel(maxSkillLevel);
                    }
                    else
                    {                        
                        skill.SetSkillLevel(cardStateInfo.GetSkillLevel(skill.GetSkillDefinitionInfo()));
                    }
                }
                wholeskillsList.Add(skill);

                if (skill.GetSkillType() == Skill.SkillTypes.Leader)
                {
                    if (leaderSkill != null)
                    {
                        Debug.LogError(GetNameForLog() + " has multiple leader skills!");
                    }

                    leaderSkill = skill as LeaderSkill;
                }

                // Both unique kinds go into one list. The `as` cast yields null for a component
                // that is not a UniqueSkill, and UseAlwaysOnUniqueSkills checks for that null.
                if (skill.GetSkillType() == Skill.SkillTypes.Unique1 || skill.GetSkillType() == Skill.SkillTypes.Unique2)
                {
                    uniqueSkillsList.Add(skill as UniqueSkill);
                }

                if (skill.GetSkillType() == Skill.SkillTypes.Environment)
                {
                    if (environmentSkill != null)
                    {
                        Debug.LogError(GetNameForLog() + " has multiple environment skills!");
                    }

                    environmentSkill = skill as EnvironmentSkill;
                }
            }

            // Each call replaces every slot with a new, reset SkillActionResult, which discards
            // any effects held before.
            for (int i = 0; i < MAX_FLAGS; i++)
            {
                ongoingSkillActionEffects[i] = new SkillActionResult();
                ongoingSkillActionEffects[i].Reset();
            }

            ResetSkills();
        }

        /// <summary>
        /// Builds a one-line identity for logs: definition ID, combatant index, owner, level,
        /// evolution, equipment level, then HP as current/recoverable/max, then the turn count. It
        /// reuses nameString, so each call overwrites the previous text, while the returned string
        /// stays valid.
        /// </summary>
        public string GetNameForLog()
        {
            nameString.Length = 0;               
            nameString.Append(cardDefinitionInfo.cardDefinitionID + "(" + combatantIndex + ")(" + cardOwner + ") Level:" + cardLevel + " Evo:" + cardEvoLevel + " Equipment:" + cardStateInfo.equipmentLevel + "  HP:" + GetIntHealth() + "/" +GetRecoverableHealth()+"/" +GetMaxHealth() + " Turn:" + turnsTaken);
            return nameString.ToString();
        }
        /// <summary>
        /// Ten fixed columns followed by five skill columns. The data row adds one column per skill
        /// in wholeskillsList, so its width matches this header only when the card has five skills.
        /// </summary>
        public static string GetStatsStringHeaderForLogCSV()
        {
            return "Name,Level,Evo,Equip,Health,PowerBase,WitsBase,AgilityBase,NormalAttack,SpecialAttack,Skill1,Skill2,Skill3,Skill4,Skill5";
        } 
            
        /// <summary>
        /// Produces one CSV row in the header's order. The base stats pass null to cardStateInfo
        /// rather than this card, unlike GetStatsStringForLog.
        /// </summary>
        public string GetStatsStringForLogCSV()
        {
            statsString.Length = 0;            
            statsString.Append(cardDefinitionInfo.cardDefinitionID);        
            statsString.Append("," + cardLevel);
            statsString.Append("," + cardEvoLevel);
            statsString.Append("," + cardStateInfo.equipmentLevel);
            statsString.Append("," + GetMaxHealth());
            statsString.Append("," +  cardStateInfo.GetPowerWithEquipmentAndOngoingEffects(null));
            statsString.Append("," + cardStateInfo.GetWitsWithEquipmentAndOngoingEffects(null));
            statsString.Append("," + cardStateInfo.GetAgilityWithEquipmentAndOngoingEffects(null));
            statsString.Append("," + GetNormalAttackValueWithEquipmentAndOngoingEffects());
            statsString.Append("," + GetSpecialAttackValueWithEquipmentAndOngoingEffects());
            foreach (Skill theSkill in wholeskillsList)
            {                
                statsString.Append("," + theSkill.skillName + " " + theSkill.GetSkillLevel());
            }
            return statsString.ToString();
        }

        /// <summary>
        /// A tab-indented, multi-line form of the same stats. It passes this card to the base stat
        /// getters and also prints each skill's type.
        /// </summary>
        public string GetStatsStringForLog()
        {
            statsString.Length = 0;            
            statsString.AppendLine("\tLevel:" + cardLevel);
            statsString.AppendLine("\tEvo:" + cardEvoLevel);
            statsString.AppendLine("\tEquipment:" + cardStateInfo.equipmentLevel);            
            statsString.AppendLine("\tHealth:" + GetMaxHealth());
            statsString.AppendLine("\tPowerBaseStat:" + GetPowerWithEquipmentAndOngoingEffects());
            statsString.AppendLine("\tWitsBaseStat:" + GetWitsWithEquipmentAndOngoingEffects());
            statsString.AppendLine("\tAgilityBaseStat:" + GetAgilityWithEquipmentAndOngoingEffects());
            statsString.AppendLine("\tNormalAttackValue:" + GetNormalAttackValueWithEquipmentAndOngoingEffects());
            statsString.AppendLine("\tSpecialAttackValue:" + GetSpecialAttackValueWithEquipmentAndOngoingEffects());
            foreach (Skill theSkill in wholeskillsList)
            {
                statsString.AppendLine("\t" + theSkill.skillName + " " + theSkill.GetSkillType() + "  Level:" + theSkill.GetSkillLevel());

            }
            return statsString.ToString();
        }

        /// <summary>
        /// Returns the level of the first skill whose skillId equals the argument, or 1 when no
        /// skill matches.
        /// </summary>
        public int GetSkillLevel(string skillId)
        {
            foreach (Skill s in wholeskillsList)
            {
                if (s.skillId.Equals(skillId))
                {                   
                    return s.GetSkillLevel();
                }
            }

            return 1;
        }

        /// <summary>
        /// Returns the live list, so the caller sees later removals by UseSkill and re-additions by
        /// ModifyCooldownTimes.
        /// </summary>
        public List<Skill> GetManualSkills()
        {
            return manualskillsList;
        }

        /// <summary>
        /// Returns -1 when the skill is not currently available. The index can change whenever a
        /// skill leaves or rejoins the list.
        /// </summary>
        public int GetManualSkillIndex(Skill skill)
        {
            return manualskillsList.IndexOf(skill);
        }

        public List<Skill> GetWholeSkillsList()
        {
            return wholeskillsList;
        }

        /// <summary>
        /// Adds amount to every running cooldown; a negative amount shortens them. When a cooldown
        /// drops to 0 or below, the skill leaves the dictionary and is appended to the manual list.
        /// For example, a cooldown of 2 becomes 1 after one call with -1, and the skill returns on
        /// the next such call. The loop walks wholeskillsList instead of the dictionary, because
        /// removing dictionary entries while enumerating the dictionary would throw.
        /// </summary>
        public void ModifyCooldownTimes(int amount)
        {
            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (skillCooldownList.ContainsKey(skill))
                {
                    skillCooldownList[skill] += amount;
                    if (skillCooldownList[skill] <= 0)
                    {
                        skillCooldownList.Remove(skill);
                        manualskillsList.Add(skill);
                    }
                }
            }
        }

        /// <summary>
        /// A result of 0 means the skill is not on cooldown.
        /// </summary>
        public int GetCooldownTime(Skill skill)
        {
            if (skillCooldownList.ContainsKey(skill))
            {                
                return skillCooldownList[skill];
            }
           
            return 0;
        }

        public bool HasAppliedInitialEffects()
        {
            return hasAppliedInitialEffects;
        }

        public void InitialEffectsHaveBeenApplied()
        {
            hasAppliedInitialEffects = true;
        }

        /// <summary>
        /// A result with a duration is only stored as an ongoing effect, and its damage or other
        /// values are applied later by ProcessOngoingEffects. Any other result is applied now, in
        /// this order: flag removal, damage, heal, resurrection heal, cooldown change, debuff and
        /// buff removal, then turn meter. Because damage comes first, a killing hit blocks
        /// healAmount from the same result, while resurrectHealAmount then applies to the now-dead
        /// card.
        /// </summary>
        public void ApplySkillActionResult(SkillActionResult eventToResolve)
        {
            if (eventToResolve.hasDuration)
            {                                
                AddOngoingEffect(eventToResolve);                
            }
            else
            {                
                if (eventToResolve.skillActionResultFlagToRemove != SkillActionResult.SkillActionResultFlag.None)
                {                    
                    RemoveOngoingEffect(eventToResolve.skillActionResultFlagToRemove);
                }

                if (eventToResolve.damageAmount > 0)
                {
                    TakeDamage(eventToResolve.skillActionSource, eventToResolve.damageAmount, true);                    
                }
                if (IsAlive() && eventToResolve.healAmount != 0)
                {
                    HealDamage(eventToResolve.healAmount);                    
                }
                if (IsAlive() == false && eventToResolve.resurrectHealAmount != 0)
                {
                    HealDamage(eventToResolve.resurrectHealAmount);

                }
                if (eventToResolve.cooldownChange != 0)
                {
                    ModifyCooldownTimes(eventToResolve.cooldownChange);                    
                }

                if (eventToResolve.numDebuffsToRemove > 0)
                {
                    RemoveRandomDebuffs(eventToResolve.numDebuffsToRemove);
                }
                if (eventToResolve.numBuffsToRemove > 0)
                {
                    RemoveRandomBuffs(eventToResolve.numBuffsToRemove);
                }

                // The amount is a multiplier of maxTurnMeter, truncated to an int; for example,
                // 0.25 with a max of 1000 adds 250. A positive change applies only below the max
                // and is clamped to it, so a meter at 900 ends at 1000. A negative change applies
                // only above 0 and is clamped to 0. A value small enough to truncate to 0 changes
                // nothing.
                if (eventToResolve.turnMeterAddPctAmount != 0)
                {
                    int turnMeterToAdd = (int)(eventToResolve.turnMeterAddPctAmount * maxTurnMeter);
                    if (turnMeterToAdd > 0 )
                    {
                        if (turnMeter < maxTurnMeter)
                        {
                            turnMeter = turnMeter + turnMeterToAdd;
                            turnMeter = Mathf.Min(turnMeter, maxTurnMeter);
                        }
                    }
                    else
                    {
                        if (turnMeter > 0)
                        {
                            turnMeter = turnMeter + turnMeterToAdd;
                            turnMeter = Mathf.Max(turnMeter, 0);
                        }
                    }

                    if (combatManager.UseCombatLogString())
                    {
                        combatManager.AddToCombatLog("\t" + GetNameForLog() + " had turn meter modified by " + turnMeterToAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Frees every active slot that came from a leader skill. It clears only isUsed rather than
        /// calling Reset, so the slot keeps its old values until it is reused. The active checks
        /// elsewhere therefore test isUsed and not just the flag.
        /// </summary>
        public void RemoveOngoingEffectFromLeaderSkills()
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].isUsed)
                {
                    if (ongoingSkillActionEffects[i].isLeaderSkill)
                    {
                        ongoingSkillActionEffects[i].isUsed = false;
                        if (combatManager.UseCombatLogString())
                        {
                            statsString.Length = 0;
                            statsString.Append("\tRemoving Ongoing effect: from skill" + ongoingSkillActionEffects[i].skillSource.skillName + " from " + GetNameForLog());
                            combatManager.AddToCombatLog(statsString.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees every active non-leader slot with the given flag, including permanent ones, which
        /// the random buff and debuff removals skip.
        /// </summary>
        public void RemoveOngoingEffect(SkillActionResult.SkillActionResultFlag flag)
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].isUsed)
                {
                    if (ongoingSkillActionEffects[i].isLeaderSkill == false && ongoingSkillActionEffects[i].skillActionResultFlag == flag)
                    {
                        ongoingSkillActionEffects[i].isUsed = false;
                        if (combatManager.UseCombatLogString())
                        {
                            statsString.Length = 0;
                            statsString.Append("\tRemoving Ongoing effect:" + flag + " from " + GetNameForLog());
                            combatManager.AddToCombatLog(statsString.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Before taking a new slot, the method offers the incoming result to each active slot
        /// through MergeWith. If any call returns true, nothing more is stored. Otherwise the
        /// result is copied into the first free slot. If no slot is free, every slot's flag is
        /// logged as an error, the combatants are logged, and the effect is lost.
        /// </summary>
        public void AddOngoingEffect(SkillActionResult eventToResole)
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].isUsed)
                {                    
                    if (eventToResole.MergeWith(ongoingSkillActionEffects[i]) == true)
                    {
                        // this is all we need to do, if we need to refresh something in the event (duration) then the event does this otherwise it
                        // is automatically handled below
                        return;
                    }
                }
            }

            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].isUsed == false)
                {                                        
                    eventToResole.CopyTo(ongoingSkillActionEffects[i]);
                    // For damage over time, the flag amount becomes the slot's damageAmount, which
                    // ProcessOngoingEffects deals each tick, and the flag amount is zeroed. With a
                    // flag amount of 40, the slot deals 40 per tick.
                    if (ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.DamageOverTime)
                    {
                        ongoingSkillActionEffects[i].damageAmount = eventToResole.skillActionResultFlagAmount;
                        ongoingSkillActionEffects[i].skillActionResultFlagAmount = 0;
                    }
                    if (combatManager.UseCombatLogString())
                    {
                        statsString.Length = 0;
                        statsString.Append("\t" + GetNameForLog() + " has " + eventToResole.skillSource.skillName);

                        if (eventToResole.affectedBuffStat != SkillAction.BuffStats.None )
                        {
                            if (eventToResole.statAddAmount > 0)
                            {
                                statsString.Append("(" + eventToResole.affectedBuffStat + " +" + eventToResole.statAddAmount + ")");
                            }
                            else
                            {
                                statsString.Append("(" + eventToResole.affectedBuffStat + " +" + eventToResole.statAddPctAmount + "%)");
                            }
                        }
                        
                        if (eventToResole.isLeaderSkill)
                        {
                            statsString.Append(" as from leader skill");
                        }
                        else if (eventToResole.isPermanant)
                        {
                            statsString.Append(" as permanent");
                        }
                        else
                        {
                            statsString.Append(" for " + eventToResole.duration + " turns");
                        }

                        combatManager.AddToCombatLog(statsString.ToString());
                    }
                    return;
                }
            }

            string s = " AddOngoingEffect failed for eventToResole ";
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                s = s + ongoingSkillActionEffects[i].skillActionResultFlag + " ";
            }

            Debug.LogError(GetNameForLog() + s);
            combatManager.LogCombatants();
        }
      
        /// <summary>
        /// Handles each active slot that is timed, from a leader skill or permanent. It logs the
        /// slot, lowers the duration by one for timed slots only, and deals any damageAmount with
        /// reactions disabled, so tick damage queues no on-take-damage skills. Slots are not freed
        /// here: a slot at duration 1 drops to 0 and deals its last tick in this call, then waits
        /// for ClearExpiredOngoingEffects.
        /// </summary>
        public void ProcessOngoingEffects()
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].isUsed)
                {
                    if (ongoingSkillActionEffects[i].hasDuration || ongoingSkillActionEffects[i].isLeaderSkill  || ongoingSkillActionEffects[i].isPermanant)
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            statsString.Length = 0;
                            statsString.Append("\t" + GetNameForLog() + " has " + ongoingSkillActionEffects[i].skillSource.skillName);                            
                            if (ongoingSkillActionEffects[i].affectedBuffStat != SkillAction.BuffStats.None)
                            {
                                if (ongoingSkillActionEffects[i].statAddAmount > 0)
                                {
                                    statsString.Append("(" + ongoingSkillActionEffects[i].affectedBuffStat + " +" + ongoingSkillActionEffects[i].statAddAmount + ")");
                                }
                                else 
                                {
                                    statsString.Append("(" + ongoingSkillActionEffects[i].affectedBuffStat + " +" + ongoingSkillActionEffects[i].statAddPctAmount + "%)");
                                }
                            }

                            if (ongoingSkillActionEffects[i].isPermanant)
                            {
                                statsString.Append(" as permanent");
                            }
                            else if (ongoingSkillActionEffects[i].isLeaderSkill)
                            {
                                statsString.Append(" as from leader skill");
                            }
                            else
                            {
                                statsString.Append(" for " + ongoingSkillActionEffects[i].duration + " turns");
                            }

                            combatManager.AddToCombatLog(statsString.ToString());
                        }

                        if (ongoingSkillActionEffects[i].isLeaderSkill == false && ongoingSkillActionEffects[i].isPermanant == false)
                        {
                            
                            ongoingSkillActionEffects[i].duration--;
                            
                        }

                        if (ongoingSkillActionEffects[i].damageAmount > 0)
                        {
                            TakeDamage(ongoingSkillActionEffects[i].skillActionSource, ongoingSkillActionEffects[i].damageAmount, false);
                            if (combatManager.UseCombatLogString())
                            {
                                combatManager.AddToCombatLog("\t" + ongoingSkillActionEffects[i].skillSource.skillName + " causes damage!");
                            }
                        
                            // Sent only for slots that deal damage, so the view learns of each
                            // damage-over-time tick.
                            combatManager.TellViewAboutSkillActionResult(ongoingSkillActionEffects[i]);
                        }                       
                    }
                }
            }
        }

        /// <summary>
        /// Walks the slots in index order and frees the first numToRemove active debuff slots,
        /// skipping leader and permanent ones; no random number is used. The break inside the case
        /// leaves only the switch, and the check at the top of the loop ends the scan once the
        /// count reaches 0.
        /// </summary>
        private void RemoveRandomDebuffs(int numToRemove)
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (numToRemove <= 0) break;

                if (ongoingSkillActionEffects[i].isUsed)
                {
                    if (ongoingSkillActionEffects[i].isLeaderSkill == false && ongoingSkillActionEffects[i].isPermanant == false)
                    {
                        switch (ongoingSkillActionEffects[i].skillActionResultFlag)
                        {
                            case SkillActionResult.SkillActionResultFlag.DebuffStat:
                            case SkillActionResult.SkillActionResultFlag.Stunned:
                            case SkillActionResult.SkillActionResultFlag.Exposed:                            
                            case SkillActionResult.SkillActionResultFlag.DamageOverTime:
                                {
                                    if (combatManager.UseCombatLogString())
                                    {
                                        combatManager.AddToCombatLog("\t\t\t" + GetNameForLog() + " has had " + ongoingSkillActionEffects[i].skillActionResultFlag + " debuff removed!");
                                    }
                                    ongoingSkillActionEffects[i].Reset();
                                    numToRemove--;
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as RemoveRandomDebuffs, in slot order, for buff, taunt and stealth
        /// slots.
        /// </summary>
        private void RemoveRandomBuffs(int numToRemove)
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (numToRemove <= 0) break;

                if (ongoingSkillActionEffects[i].isUsed)
                {
                    if (ongoingSkillActionEffects[i].isLeaderSkill == false && ongoingSkillActionEffects[i].isPermanant == false)
                    {
                        switch (ongoingSkillActionEffects[i].skillActionResultFlag)
                        {
                            case SkillActionResult.SkillActionResultFlag.BuffStat:
                            case SkillActionResult.SkillActionResultFlag.Taunt:
                            case SkillActionResult.SkillActionResultFlag.Stealthed:
                                {
                                    if (combatManager.UseCombatLogString())
                                    {
                                        combatManager.AddToCombatLog("\t\t\t" + GetNameForLog() + " has had " + ongoingSkillActionEffects[i].skillActionResultFlag + " buff removed!");
                                    }
                                    ongoingSkillActionEffects[i].Reset();
                                    numToRemove--;
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees timed slots whose duration has reached 0 or below; leader and permanent slots are
        /// never freed here.
        /// </summary>
        public void ClearExpiredOngoingEffects()
        {          
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].isUsed)
                {                                                          
                    if (ongoingSkillActionEffects[i].hasDuration && ongoingSkillActionEffects[i].duration <= 0 && ongoingSkillActionEffects[i].isLeaderSkill == false && ongoingSkillActionEffects[i].isPermanant == false)
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\t" + ongoingSkillActionEffects[i].skillSource.skillName + " has no more ongoing effects");
                        }

                        ongoingSkillActionEffects[i].Reset();                    
                    }
                }
            }
        }

        /// <summary>
        /// Frees every active slot, leader and permanent ones included, and re-arms
        /// UseEnvironmentSkill for its next call.
        /// </summary>
        public void ClearAllOngoingEffects()
        {            
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].isUsed)
                {                    
                    if (combatManager.UseCombatLogString())
                    {
                        combatManager.AddToCombatLog("\t" + ongoingSkillActionEffects[i].skillSource.skillName + " has no more ongoing effects");
                    }

                    ongoingSkillActionEffects[i].Reset();                    
                }

            }
            hasUsedEnvironmentSkill = false;
        }

        /// <summary>
        /// Both the flag and isUsed are checked, because a freed slot can still carry its old flag.
        /// </summary>
        public bool HasThisOngoingEffect(SkillActionResult.SkillActionResultFlag ongoingEffect)
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].skillActionResultFlag == ongoingEffect && ongoingSkillActionEffects[i].isUsed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only a stun has an immunity here, granted by an active ImmuneToStun slot; every other
        /// flag returns false.
        /// </summary>
        public bool HasImmunity(SkillActionResult.SkillActionResultFlag effectFlag)
        {
            switch (effectFlag)
            {
                case SkillActionResult.SkillActionResultFlag.Stunned:
                    {
                        return HasThisOngoingEffect(SkillActionResult.SkillActionResultFlag.ImmuneToStun);
                    }
            }

            return false;
        }

        /// <summary>
        /// Works the same way for an active IgnoreStunImmunity slot on this card; for every other
        /// flag it returns false.
        /// </summary>
        public bool CanIgnoreImmunity(SkillActionResult.SkillActionResultFlag effectFlag)
        {
            switch (effectFlag)
            {
                case SkillActionResult.SkillActionResultFlag.Stunned:
                    {
                        return HasThisOngoingEffect(SkillActionResult.SkillActionResultFlag.IgnoreStunImmunity);
                    }
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as any active slot matches any flag in the list; an empty list
        /// gives false.
        /// </summary>
        public bool HasAnyOfTheseOngoingEffects(List<SkillActionResult.SkillActionResultFlag> ongoingEffects)
        {
            for (int i = 0; i < ongoingEffects.Count; i++)
            {
                for (int j = 0; j < ongoingSkillActionEffects.Length; j++)
                {
                    if (ongoingSkillActionEffects[j].skillActionResultFlag == ongoingEffects[i] && ongoingSkillActionEffects[j].isUsed == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool HasOngoingExposedEffect()
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Exposed && ongoingSkillActionEffects[i].isUsed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Frees every active exposed slot; TakeDamage calls this, so one hit removes all exposure.
        /// </summary>
        public void ClearOngoingExposedEffect()
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Exposed && ongoingSkillActionEffects[i].isUsed)
                {
                    ongoingSkillActionEffects[i].Reset();                   
                }
            }
        }

        public bool HasOngoingStunEffect()
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Stunned && ongoingSkillActionEffects[i].isUsed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A timed stun loses one duration per call and is freed at 0, while an untimed stun is
        /// freed at once. A stun of duration 2 therefore needs two calls: the first leaves 1, and
        /// the second frees the slot.
        /// </summary>
        public void ClearOngoingStunEffect()
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Stunned && ongoingSkillActionEffects[i].isUsed)
                {
                    if (ongoingSkillActionEffects[i].hasDuration)
                    {
                        ongoingSkillActionEffects[i].duration--;
                        if(ongoingSkillActionEffects[i].duration <=0)
                        {
                            ongoingSkillActionEffects[i].Reset();
                        }
                    }
                    else
                    {
                        ongoingSkillActionEffects[i].Reset();
                    }
                }
            }
        }

        public bool HasOngoingTauntEffect()
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Taunt && ongoingSkillActionEffects[i].isUsed)
                {
                    return true;
                }
            }

            return false;
        }


        public bool HasOngoingStealthEffect()
        {
            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Stealthed && ongoingSkillActionEffects[i].isUsed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sums the flat bonus of every active BuffStat slot whose buff stat affects the given
        /// stat, as SkillAction.DoesBuffStatAffectStat decides. Unlike most scans here, it
        /// tolerates slots that are not yet allocated. Only BuffStat slots are counted.
        /// </summary>
        public float GetOngoingBuffStatEffectAdd(SkillAction.Stats stat)
        {
            float result = 0;

            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i] != null && ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.BuffStat && ongoingSkillActionEffects[i].isUsed)
                {
                    if (SkillAction.DoesBuffStatAffectStat(ongoingSkillActionEffects[i].affectedBuffStat, stat))
                    {
                        result += ongoingSkillActionEffects[i].statAddAmount;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sums the percentage bonuses and returns them as a fraction: buffs of 10 and 15 give
        /// 0.25.
        /// </summary>
        public float GetOngoingBuffStatEffectAddPct(SkillAction.Stats stat)
        {
            float result = 0;

            for (int i = 0; i < ongoingSkillActionEffects.Length; i++)
            {
                if (ongoingSkillActionEffects[i] != null && ongoingSkillActionEffects[i].skillActionResultFlag == SkillActionResult.SkillActionResultFlag.BuffStat && ongoingSkillActionEffects[i].isUsed)
                {
                    if (SkillAction.DoesBuffStatAffectStat(ongoingSkillActionEffects[i].affectedBuffStat, stat))
                    {
                        result += ongoingSkillActionEffects[i].statAddPctAmount;
                    }
                }
            }

            return result/100;
        }


        /// <summary>
        /// If the card is dead, every on-death skill is queued and the waiting flag is set. If the
        /// card is alive, on-take-damage skills are queued only when canTriggerReaction is true.
        /// Health does not change inside the loop, so the same branch applies to every skill.
        /// </summary>
        public void ITookDamage(bool canTriggerReaction)
        {
            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (IsAlive() == false)
                {
                    if (skill.DoesTriggerOnDeath())
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will use skill " + skill.skillName + " due to death!");
                        }
                    
                        hasOnDeathSkillsWaitingToResolve = true;
                        combatManager.AddSkillToQueue(skill, UniqueSkill.UniqueTriggers.OnDeath);
                    }
                }
                else
                {
                    if (skill.DoesTriggerOnTakeDamage() && canTriggerReaction)
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will use skill " + skill.skillName + " due to taking damage!");
                        }
                    
                        combatManager.AddSkillToQueue(skill, UniqueSkill.UniqueTriggers.OnTakeDamage);
                    }
                }
            }
        }

        /// <summary>
        /// A dead card reacts to nothing. Each skill that triggers on ally damage is queued only if
        /// the damaged ally passes that skill's tag check; otherwise the skill is only logged.
        /// </summary>
        public void AnAllyTookDamage(CombatCardState allyThatTookDamage)
        {
             if(IsAlive() == false) return;

            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (skill.DoesTriggerOnAllyTakeDamage())
                {
                    if (skill.DoesCombatCardStateHaveRightTags(allyThatTookDamage))
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will use the skill " + skill.skillName + " due to ally taking damage!");
                        }
                    
                        combatManager.AddSkillToQueue(skill, UniqueSkill.UniqueTriggers.OnAllyTakeDamage);
                    }
                    else
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will not use the skill " + skill.skillName + " due to ally taking damage because ally does not have the right tags!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same alive and tag rules as AnAllyTookDamage, but with the ally tag-in trigger.
        /// </summary>
        public void AnAllyTaggedIn(CombatCardState allyThatTaggedIn)
        {
            if (IsAlive() == false) return;

            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (skill.DoesTriggerOnAllyTagIn())
                {
                    if (skill.DoesCombatCardStateHaveRightTags(allyThatTaggedIn))
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will use the skill " + skill.skillName + " due to ally tagging in!");
                        }
                    
                        combatManager.AddSkillToQueue(skill, UniqueSkill.UniqueTriggers.OnAllyTagIn);
                    }
                    else
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will not use the skill " + skill.skillName + " due to ally tagging in because ally does not have the right tags!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flag that makes the next GetRandomManualSkill return the basic skill, and
        /// queues self tag-in skills without any tag check.
        /// </summary>
        public void ITaggedIn()
        {
            if (IsAlive() == false) return;

            iJustTaggedIn = true;

            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (skill.DoesTriggerOnSelfTagIn())
                {                    
                    combatManager.AddSkillToQueue(skill, UniqueSkill.UniqueTriggers.OnMeTagIn);
                }
                
            }
        }


        /// <summary>
        /// Uses the same rules again, but here the tag check applies to the enemy that tagged in.
        /// </summary>
        public void AnEnemyTaggedIn(CombatCardState allyThatTaggedIn)
        {
            if (IsAlive() == false) return;

            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (skill.DoesTriggerOnEnemyTagIn())
                {
                    if (skill.DoesCombatCardStateHaveRightTags(allyThatTaggedIn))
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will use the skill " + skill.skillName + " due to ally tagging in!");
                        }
                    
                        combatManager.AddSkillToQueue(skill, UniqueSkill.UniqueTriggers.OnEnemyTagIn);
                    }
                    else
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will not use the skill " + skill.skillName + " due to ally tagging in because ally does not have the right tags!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The ally's target is stored on the skill before the skill is queued, so the triggered
        /// skill can use that target. UseSkill clears the target after the skill runs.
        /// </summary>
        public void AnAllyUsedBasicSkill(CombatCardState allyThatUsedSkill, CombatCardState target)
        {
            if (IsAlive() == false) return;

            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (skill.DoesTriggerOnAllyUsedBasicSkill())
                {
                    if (skill.DoesCombatCardStateHaveRightTags(allyThatUsedSkill))
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will use skill " + skill.skillName + " due to ally using basic skill!");
                        }

                        skill.SetInputTarget(target);
                        combatManager.AddSkillToQueue(skill, UniqueSkill.UniqueTriggers.OnAllyUsesBasicSkill);
                    }
                    else
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will not use skill " + skill.skillName + " due to ally using basic skill not having right tags!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as AnAllyUsedBasicSkill, but for an ally's special skill and the
        /// special-skill trigger.
        /// </summary>
        public void AnAllyUsedSpecialSkill(CombatCardState allyThatUsedSkill, CombatCardState target)
        {
            if (IsAlive() == false) return;

            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (skill.DoesTriggerOnAllyUsedSpecialSkill())
                {
                    if (skill.DoesCombatCardStateHaveRightTags(allyThatUsedSkill))
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will use skill " + skill.skillName + " due to ally using special skill!");
                        }

                        skill.SetInputTarget(target);
                        combatManager.AddSkillToQueue(skill, UniqueSkill.UniqueTriggers.OnAllyUsesSpecialSkill);
                    }
                    else
                    {
                        if (combatManager.UseCombatLogString())
                        {
                            combatManager.AddToCombatLog("\n\t" + GetNameForLog() + " will not use skill " + skill.skillName + " due to ally using special skill not having right tags!");
                        }
                    }
                }
            }
        }

        public int GetLastRawAmountOfDamage()
        {
            return lastRawDamageAmountTaken;
        }

        public int GetLastRawAmountOfHealing()
        {
            return lastRawHealingAmountTaken;
        }

        /// <summary>
        /// A dead card only logs the hit. Otherwise the order is: remove exposure, record the raw
        /// damage, add a rules-defined share of the damage to the recoverable pool, subtract the
        /// damage, notify the manager, clamp to 0 on death, then run the triggers. For example,
        /// with 100 health, 150 damage and a share of 0.5, the pool grows by 75 and health reaches
        /// -50. The manager is notified at that point, health is then set to 0, and the on-death
        /// skills are queued.
        /// </summary>
        public void TakeDamage(SkillAction source, int damage, bool canTriggerReaction)
        {
            if( combatManager.UseCombatLogString())
            {
                combatManager.AddToCombatLog("\t" + GetNameForLog() + " takes " + damage + " damage.");
            }

            if (IsAlive() == false)
            {
                if (combatManager.UseCombatLogString())
                {
                    combatManager.AddToCombatLog("\t" + GetNameForLog() + " is already dead");
                }
                return;
            }
            
            if (HasOngoingExposedEffect())
            {
                ClearOngoingExposedEffect();
                if (combatManager.UseCombatLogString())
                {
                    combatManager.AddToCombatLog("\t" + GetNameForLog() + " is no longer exposed");
                }
            }

            lastRawDamageAmountTaken = damage;

            recoverableHealth += damage * (float)cardRulesService.GetPctOfDamageRecoverable();

            health -= damage;
            combatManager.CombatCardTookDamage(this, damage, canTriggerReaction);

            if (IsAlive() == false)
            {
                if (combatManager.UseCombatLogString())
                {
                    combatManager.AddToCombatLog("\t" + GetNameForLog() + " is dead!");
                }

                health = 0;
            }

            ITookDamage(canTriggerReaction);
        }

        /// <summary>
        /// Does not check whether the card is alive; ApplySkillActionResult picks the case. The
        /// on-death waiting flag is overwritten with the resurrection result, so an ordinary heal
        /// clears it. For example, with a max of 500, health 0, a pool of 200 and a heal of 400,
        /// the card is resurrecting, health becomes 400 and the pool is trimmed to 100.
        /// </summary>
        public void HealDamage(int healing)
        {
            lastRawHealingAmountTaken = healing;

            isResurrecting = (health <= 0) && (healing + health) > 0;
            hasOnDeathSkillsWaitingToResolve = isResurrecting;

            health += healing;
            health = Mathf.Min(health, GetMaxHealth());
            combatManager.CombatCardWasHealed(this, healing);

            if (health + recoverableHealth > GetMaxHealth())
            {
                recoverableHealth = GetMaxHealth() - health;
            }

            if (combatManager.UseCombatLogString())
            {               
                combatManager.AddToCombatLog("\t" + GetNameForLog() + " heals " + healing + " damage.");
            }
        }

        public float GetRecoverableHealth()
        {
            return recoverableHealth;
        }

        public void ClearRecoverableHealth()
        {
            if (combatManager.UseCombatLogString())
            {
                combatManager.AddToCombatLog("\t" + GetNameForLog() + " has cleared recoverable health");
            }
            recoverableHealth = 0;
        }

        /// <summary>
        /// Records the missing health (after int truncation) as the last heal, restores full health
        /// and empties the pool; isResurrecting is left unchanged.
        /// </summary>
        public void HealAllDamage()
        {
            int max = GetMaxHealth();
            lastRawHealingAmountTaken = max - (int) health;
            health = max;
            recoverableHealth = 0;
        }

        public void ClearOnDeathSkillsWaitingFlag()
        {
            hasOnDeathSkillsWaitingToResolve = false;
        }

        public bool HasOnDeathSkillsWaitingToResolve()
        {
            return hasOnDeathSkillsWaitingToResolve;
        }

        public bool IsResurrecting()
        {
            return isResurrecting;
        }

        /// <summary>
        /// Health of exactly 0 counts as dead.
        /// </summary>
        public bool IsAlive()
        {
            return (health > 0);
        }

        public Skill GetLeaderSkill()
        {
            return leaderSkill;
        }

        public bool HasLeaderSkill()
        {
            return (GetLeaderSkill() != null);
        }

        public List<UniqueSkill> GetUniqueSkills()
        {
            return uniqueSkillsList;
        }

        public bool HasUniqueSkill()
        {
            return uniqueSkillsList.Count > 0;
        }

        /// <summary>
        /// An index of 0 finds the first Special1 skill and 1 the first Special2 skill; any other
        /// index returns null. It searches all skills, including locked skills and skills on
        /// cooldown.
        /// </summary>
        public Skill GetSpecialSkill(int index)
        {
            int indexCounter = index;

            for (int i = 0; i < wholeskillsList.Count; i++)
            {
                Skill skill = wholeskillsList[i];
                if (skill.GetSkillType() == Skill.SkillTypes.Special1 && indexCounter == 0)
                {
                    return skill;
                }

                if (skill.GetSkillType() == Skill.SkillTypes.Special2 && indexCounter == 1)
                {
                    return skill;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Looks only in the manual list, so a basic skill on cooldown is not found; the method
        /// then logs the failure and returns null.
        /// </summary>
        public Skill GetBasicSkill()
        {
            for (int i = 0; i < manualskillsList.Count; i++)
            {
                BasicSkill bs = manualskillsList[i] as BasicSkill;
                if (bs != null)
                {
                    return bs;
                }
            }

            Debug.Log(GetNameForLog() + " Failed to find basic Skill");
            return null;
        }

        /// <summary>
        /// Indexes the current manual list, whose order shifts as skills go on and off cooldown.
        /// </summary>
        public Skill GetManualSkill(int index)
        {
            if (index < manualskillsList.Count)
            {
                return manualskillsList[index];
            }

            Debug.Log(GetNameForLog() + " Failed to find manual skill index:" + index);
            return null;
        }

        /// <summary>
        /// Returns the first unlocked SpecialSkill in the manual list for which IsThisPreferred is
        /// true, so manual-list order breaks ties.
        /// </summary>
        private Skill GetPreferredSpecialSkill()
        {
            for (int i = 0; i < manualskillsList.Count; i++)
            {
                SpecialSkill ss = manualskillsList[i] as SpecialSkill;
                if (ss != null && ss.IsSkillUnlocked() && ss.IsThisPreferred(combatManager))
                {
                    return ss;

                }
            }

            return null;
        }

        /// <summary>
        /// Basic skills are always allowed. A SpecialSkill is allowed only if it is not prohibited
        /// and the rules service still reports it unlocked for the current card state. Any other
        /// manual skill is allowed as it is.
        /// </summary>
        private void UpdateManualSkillsListExcludingProhibitions()
        {
            manualskillsListExcludingProhibitions.Clear();

            for (int i = 0; i < manualskillsList.Count; i++)
            {
                Skill skill = manualskillsList[i];
                if (skill.GetSkillType() == Skill.SkillTypes.Basic)
                {
                    manualskillsListExcludingProhibitions.Add(skill);
                }
                else
                {
                    SpecialSkill ss = manualskillsList[i] as SpecialSkill;
                    if (ss != null)
                    {
                        if (ss.IsThisProhibited(combatManager) == false && cardRulesService.IsSkillUnlockedForCard(ss.GetSkillDefinitionInfo(),cardStateInfo))
                        {
                            manualskillsListExcludingProhibitions.Add(skill);
                        }
                    }
                    else
                    {
                        manualskillsListExcludingProhibitions.Add(skill);
                    }
                }
            }
        }

        /// <summary>
        /// Checks in order: a pending tag-in (the flag is used up and the basic skill returned),
        /// then a preferred special skill, then a random pick from the allowed list. The pick is
        /// the absolute value of the manager's next random number modulo the list size; -17 with
        /// three skills gives index 2. The allowed list must hold at least one skill, or the modulo
        /// divides by zero.
        /// </summary>
        public Skill GetRandomManualSkill()
        {           
            if (iJustTaggedIn)
            {
                iJustTaggedIn = false;
                return GetBasicSkill();
            }

            Skill preferred = GetPreferredSpecialSkill();
            if (preferred != null)
            {                
                return preferred;               
            }
            else
            {
                UpdateManualSkillsListExcludingProhibitions();                

                int randomNumber = Mathf.Abs(combatManager.GetNextRandomNumber());
                int index = randomNumber % manualskillsListExcludingProhibitions.Count;
                Skill skillToUse = manualskillsListExcludingProhibitions[index];

                return skillToUse;
            }          
        }

        public void ClearTurnMeter()
        {
            turnMeter = 0;
        }

        /// <summary>
        /// Spends one full meter and counts a turn only when the meter has reached the max, and any
        /// excess carries over: 1150 against a max of 1000 leaves 150. The free-use flag skips this
        /// step unless the call is due to a stun, and the flag is cleared either way.
        /// </summary>
        public void DecrementTurnMeter(bool dueToStun)
        {
            if (useSkillWithoutUsingTurnMeter == false || dueToStun == true)
            {
                if (turnMeter >= maxTurnMeter)
                {
                    turnMeter = turnMeter - maxTurnMeter;
                    turnsTaken++;
                }
            }
            useSkillWithoutUsingTurnMeter = false;
        }

        public void UseNextSkillWithoutUsingTurnMeter()
        {
            useSkillWithoutUsingTurnMeter = true;
        }

        public bool IsPartyLeader()
        {
            return isPartyLeader;
        }

        /// <summary>
        /// Evaluates the leader skill with no trigger and fires it only if an action procs. The
        /// card becomes party leader whenever it has a leader skill, whether or not anything procs.
        /// </summary>
        public void UseLeaderSkill()
        {
            if (leaderSkill != null)
            {
                if (combatManager.UseCombatLogString())
                {
                    combatManager.AddToCombatLog("\n" + cardDefinitionInfo.cardDefinitionID + " uses Leader Skill " + leaderSkill.skillName);
                }

                leaderSkill.EvaluateIfSkillActionsProc(null);
                if (leaderSkill.DidAnySkillActionsProc())
                {
                    leaderSkill.TriggerSkill(true, false);
                }

                isPartyLeader = true;
            }           
            
        }

        /// <summary>
        /// Only unlocked, non-null unique skills with an always-on action are evaluated, using the
        /// AlwaysOn trigger. Each one fires only if an action procs.
        /// </summary>
        public void UseAlwaysOnUniqueSkills()
        {                
            for (int i = 0; i < uniqueSkillsList.Count; i++)
            {
                UniqueSkill skill = uniqueSkillsList[i];
                if (skill != null && skill.IsSkillUnlocked() && skill.HasAlwaysOnSkillAction())
                {
                    if (combatManager.UseCombatLogString())
                    {
                        combatManager.AddToCombatLog("\n" + cardDefinitionInfo.cardDefinitionID + " uses Always On Unique Skill " + skill.skillName);
                    }

                    skill.EvaluateIfSkillActionsProc(UniqueSkill.UniqueTriggers.AlwaysOn);

                    if (skill.DidAnySkillActionsProc())
                    {
                        skill.TriggerSkill(false, true);
                    }
                }
            }
        }
       

        /// <summary>
        /// The flag is set even when the card has no environment skill or its tags do not match, so
        /// later calls return early until the flag is cleared.
        /// </summary>
        public void UseEnvironmentSkill(List<string> envTags)
        {
            // Cache that we've used it so we only call it once
            if (hasUsedEnvironmentSkill)
            {
                return;
            }
            
            if (environmentSkill != null && environmentSkill.HasTag(envTags))
            {
                if (combatManager.UseCombatLogString())
                {
                    combatManager.AddToCombatLog("\n" + cardDefinitionInfo.cardDefinitionID + " uses Environment Skill " + environmentSkill.skillName);
                }

                environmentSkill.EvaluateIfSkillActionsProc(null);
                if (environmentSkill.DidAnySkillActionsProc())
                {
                    environmentSkill.TriggerSkill(false, true);
                }
            }

            hasUsedEnvironmentSkill = true;
        }

        /// <summary>
        /// The checks for a dead card, a skill on cooldown and a locked skill only log errors and
        /// do not stop the skill. Only an empty manual list returns null. After triggering, every
        /// running cooldown is lowered by one before this skill's own cooldown is added, so the new
        /// cooldown starts at its full value. For example, another skill at 1 returns to the manual
        /// list, while this skill's cooldown of 3 is stored as 3.
        /// </summary>
        public List<SkillActionResult> UseSkill(Skill skillToUse)
        {
            if (skillToUse.DoesTriggerOnDeath() == false)
            {
                if (IsAlive() == false)
                {
                    string s = "ERROR:" + GetNameForLog() + " is not alive, but trying to use a skill - " + skillToUse.skillName + ":" + skillToUse.GetSkillType();
                    Debug.LogError(s);
                    combatManager.AddToCombatLog(s);
                    errorInCombat = true;
                    combatManager.LogCombatants();
                }
            }

            if (skillCooldownList.ContainsKey(skillToUse))
            {
                string s = "ERROR:" + GetNameForLog() + " is trying to use a skill in cooldown";
                Debug.LogError(s);
                combatManager.LogCombatants();
                combatManager.AddToCombatLog(s);
            }
            if (skillToUse.IsSkillUnlocked() == false)
            {
                string s = "ERROR:" + GetNameForLog() + " is trying to use a locked skill";
                Debug.LogError(s);
                combatManager.LogCombatants();
                combatManager.AddToCombatLog(s);
            }

            if (manualskillsList.Count <= 0)
            {
                combatManager.AddToCombatLog("CardDefinitionInfo :" + cardDefinitionInfo.cardDefinitionID + " has no skills");
                return null;
            }

            skillActionResultsTriggeredList = skillToUse.TriggerSkill(false, false);

            ModifyCooldownTimes(-1);

            int cooldown = skillToUse.GetCooldownAmount(skillToUse.GetSkillLevel());
            if (cooldown > 0)
            {
                combatManager.AddToCombatLog("\t" + skillToUse.skillName + " is now in cooldown " + cooldown);
                skillCooldownList.Add(skillToUse, cooldown);
                manualskillsList.Remove(skillToUse);
            }

            // Only basic and special skill use is reported, with the skill's input target; allies
            // then react through the matching AnAllyUsed handlers.
            if (skillToUse.GetSkillType() == Skill.SkillTypes.Basic)
            {
                combatManager.CombatCardUsedBasicSkill(this, skillToUse.GetInputTarget());
            }
            else if (skillToUse.GetSkillType() == Skill.SkillTypes.Special1)
            {
                combatManager.CombatCardUsedSpecialSkill(this, skillToUse.GetInputTarget());
            }
            else if (skillToUse.GetSkillType() == Skill.SkillTypes.Special2)
            {
                combatManager.CombatCardUsedSpecialSkill(this, skillToUse.GetInputTarget());
            }

            skillToUse.ClearInputTarget();
            return skillActionResultsTriggeredList;
        }

        /// <summary>
        /// A dead card's meter does not advance. Each call adds the current speed without clamping,
        /// so the meter can pass maxTurnMeter.
        /// </summary>
        public void IncrementTurnMeter()
        {
            if (IsAlive() == false) return;

            turnMeter += GetSpeedWithEquipmentAndOngoingEffects();

            if (turnMeter >= maxTurnMeter)
            {
                canLeaveTagArea = true;
            }
        }

        /// <summary>
        /// Each call moves 1% of max health from the pool into health, but never more than the pool
        /// holds. With a max of 500, each call moves 5 points; a pool of 3 moves only 3.
        /// </summary>
        public void HealRecoverableDamage()
        {
            if (recoverableHealth > 0)
            {
                float newHP = GetMaxHealth() / 100f;                
                newHP = Mathf.Clamp(newHP, 0, recoverableHealth);

                recoverableHealth -= newHP;
                health += newHP;
            }
        }

        public int GetBaseStatForLevel(CardDefinitionInfo.DerivedStatValue dsv)
        {
            return cardStateInfo.GetBaseStatValueWithEquipmentAndOngoingEffects(cardLevel, cardEvoLevel, dsv);
        }

        /// <summary>
        /// This getter and the stat getters below pass this card, so that cardStateInfo can take
        /// its ongoing effects into account.
        /// </summary>
        public int GetPowerWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetPowerWithEquipmentAndOngoingEffects(this);
        }

        public int GetWitsWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetWitsWithEquipmentAndOngoingEffects(this);
        }

        public int GetAgilityWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetAgilityWithEquipmentAndOngoingEffects(this);
        }

        public int GetSpeedWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetSpeedWithEquipmentAndOngoingEffects(this);
        }

        public float GetNormalAccuracyValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetNormalAccuracyValueWithEquipmentAndOngoingEffects(this);
        }

        /// <summary>
        /// This getter and several others go through the generic derived-stat call, with the
        /// matching field of the card definition.
        /// </summary>
        public float GetSpecialAccuracyValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialAccuracy, this);
        }

        public float GetNormalPierceValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalPierce, this);
        }
        public float GetSpecialPierceValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialPierce, this);
        }      

        public float GetNormalEvasionValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetNormalEvasionValueWithEquipmentAndOngoingEffects(this);
        }

        public float GetSpecialEvasionValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetSpecialEvasionValueWithEquipmentAndOngoingEffects(this);         
        }

        public float GetNormalDefenseValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalDefense, this);
        }

        public float GetSpecialDefenseValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialDefense, this);
        }

        public float GetCriticalMultiplier()
        {
            return cardStateInfo.GetCriticalMultiplierWithEquipmentAndOngoingEffects(this);            
        }

        public float GetNormalCritRateValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalCriticalRate, this);
        }

        public float GetSpecialCritRateValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialCriticalRate, this);
        }

        public float GetNormalCritProtectionValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetNormalCritProtectionValueWithEquipmentAndOngoingEffects(this);
        }

        public float GetSpecialCritProtectionValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetSpecialCritProtectionValueWithEquipmentAndOngoingEffects(this);
        }

        public int GetNormalAttackValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalAttack, this);
        }

        public int GetSpecialAttackValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialAttack, this);
        }

        public int GetPeristenceValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetPersistenceWithEquipmentAndOngoingEffects(this);
        }

        public int GetResistanceValueWithEquipmentAndOngoingEffects()
        {
            return cardStateInfo.GetResistanceWithEquipmentAndOngoingEffects(this);
        }

        /// <summary>
        /// Counts the recoverable pool as health: 300 health plus a pool of 100 against a max of
        /// 500 gives 0.8.
        /// </summary>
        public float GetRecoverableHealthPct()
        {
            return (health + recoverableHealth) / GetMaxHealth();
        }

        public float GetHealthPct()
        {
            return health / GetMaxHealth();
        }

        /// <summary>
        /// Truncates, so a card with 0.4 health shows 0 yet IsAlive still returns true.
        /// </summary>
        public int GetIntHealth()
        {
            return (int)health;
        }

        public int GetMaxHealth()
        {
            return cardStateInfo.GetMaxHealthWithEquipmentAndOngoingEffects(this);
        }

        /// <summary>
        /// Uses float division, and the value can exceed 1 because IncrementTurnMeter does not
        /// clamp the meter.
        /// </summary>
        public float GetTurnMeterPct()
        {
            return ((float)turnMeter / (float)maxTurnMeter);
        }
    }
}
