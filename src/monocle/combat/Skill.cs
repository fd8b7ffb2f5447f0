/*
 * Card skills are built here as MonoBehaviours and run each turn. PopulateFromSkillDefinitionInfo
 * stores the combat manager, definition and card service, then
 * CopySkillDefinitionInfoToWrapperData replaces the SkillAction components with new ones made by
 * AddSkillActionFromSkillActionDefinitionInfo. In combat, EvaluateIfSkillActionsProc rolls each
 * action in list order and generates its targets into skillActionsTriggeredList. TriggerSkill then
 * applies those actions, gathers their used results into a shared list and stamps each result with
 * its source. CopyWrapperDataToSkillDefinitionInfo goes the other way and writes the component
 * data back into the definition, and AddSkillComponent picks the concrete skill subclass from the
 * definition's type string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using jalvabex.prirovex.monocle.characterEditor;

namespace jalvabex.prirovex.monocle.combat
{
    public abstract class Skill : MonoBehaviour
    {
        /// <summary>
        /// The member names are matched as strings through ToString in AddSkillComponent and
        /// IsManualSkill, so renaming a member changes which definition strings match. Basic is 0
        /// and the rest count up from it, so Unique2 is 6.
        /// </summary>
        public enum SkillTypes
        {
            Basic = 0,
            Leader,
            Environment,
            Special1,
            Special2,
            Unique1,
            Unique2
        };

        public abstract SkillTypes GetSkillType();
        public abstract bool IsManualType();

        /// <summary>
        /// PopulateFromSkillDefinitionInfo replaces this instance outright; until then
        /// CopyWrapperDataToSkillDefinitionInfo writes into this fresh default object.
        /// </summary>
        protected SkillDefinitionInfo skillDefinitionInfo = new SkillDefinitionInfo();

        public string skillName;
        /// <summary>
        /// GetSkillPopulationIndex reads trailing digits from this id; the empty default has none,
        /// so it yields 0 with a warning.
        /// </summary>
        public string skillId = string.Empty;
        public string skillIconName = "icon_skill_basicAttack";
        /// <summary>
        /// "None" is the in-component marker for no curve: CopyWrapperDataToSkillDefinitionInfo
        /// writes null for "None" or empty, and CopySkillDefinitionInfoToWrapperData turns a null
        /// or empty curve back into "None".
        /// </summary>
        [CE_CharacterSkillCurve("skillCooldown", SkillAction.SkillCurveUsedTypes.Cooldown)] public string cooldownLevelUpCurve;

        //Used Curves
        protected List<SkillAction.SkillCurveUsedTypes> usedCurveTypes = new List<SkillAction.SkillCurveUsedTypes>();

        //The sequential actions this skill takes. Can be actions for multiple ally / enemies
        protected List<SkillAction> skillActionsList = new List<SkillAction>();

        //The action that recently triggered due to the current state of the world.
        protected List<SkillAction> skillActionsTriggeredList = new List<SkillAction>();

        /// <summary>
        /// TriggerSkill clears and refills this list and returns this same instance, so a caller
        /// holding the list from one trigger sees it change on the next.
        /// </summary>
        protected List<SkillActionResult> skillActionResultsTriggeredList = new List<SkillActionResult>();

        protected CombatManager combatManager;
        protected CardDefinitionService cardDefinitionService;
        protected int currentSkillLevel = 0;
        /// <summary>
        /// EvaluateIfSkillActionsProc sets this back to 0, and AddToAccumulatorValue adds to it
        /// afterward.
        /// </summary>
        protected int accumulator = 0;

        protected CombatCardState ownerCombatCardState; //The combat card state that owns this ability
        /// <summary>
        /// This can be null. Reset and ClearInputTarget null it, and it is passed to
        /// GenerateTargetLists as it stands.
        /// </summary>
        protected CombatCardState inputTargetCombatCardState; //The target this skill is directed to intially

        protected bool isSkillUnlocked = true;

        public bool IsSkillUnlocked()
        {
            return isSkillUnlocked;
        }

        /// <summary>
        /// Sets both the owner used for effect checks, target generation and result stamping, and
        /// whether the skill counts as unlocked.
        /// </summary>
        public void SetCombatCardState(CombatCardState owner, bool isUnlocked)
        {
            ownerCombatCardState = owner;
            isSkillUnlocked = isUnlocked;
        }

        public CombatCardState GetOwner()
        {
            return ownerCombatCardState;
        }

        public List<SkillAction.SkillCurveUsedTypes> GetUsedCurveTypes()
        {
            return usedCurveTypes;
        }

        /// <summary>
        /// Only the results from the last trigger are reset and the target is cleared. Both lists
        /// keep their entries until the next evaluation or trigger.
        /// </summary>
        public void Reset()
        {
            foreach (SkillActionResult sar in skillActionResultsTriggeredList)
            {
                sar.Reset();
            }
            ClearInputTarget();
        }

        public void SetInputTarget(CombatCardState inputTarget)
        {
            inputTargetCombatCardState = inputTarget;
        }

        public CombatCardState GetInputTarget()
        {
            return inputTargetCombatCardState;
        }

        public void ClearInputTarget()
        {
            inputTargetCombatCardState = null;
        }

        public List<SkillAction> GetSkillActionsList()
        {
            return skillActionsList;
        }

        /// <summary>
        /// Returns true at the first action that reports an effect for the owner. An empty action
        /// list returns false.
        /// </summary>
        public bool WillSkillHaveAnyEffect()
        {
            foreach (SkillAction sa in skillActionsList)
            {
                if (sa.WillSkillActionHaveAnyEffect(ownerCombatCardState) == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one signature string per skill level, from every action's string plus the
        /// cooldown, and adds a warning line for each level whose signature equals the level before
        /// it. For example, if levels 3 and 4 produce identical strings, only level 4 is reported.
        /// </summary>
        public string GetSkillWarnings()
        {
            string warnings = string.Empty;

            string skillActionsStringAtPrevLevel = string.Empty;

            // Checks levels 1 through 7 inclusive.
            for (int i = 1; i < 8; ++i)
            {
                string skillActionsStringAtLevel = string.Empty;
                foreach (SkillAction sa in skillActionsList)
                {
                    skillActionsStringAtLevel += sa.GetSkillActionsStringAtLevel(i);
                }

                int cooldown = GetCooldownAmount(i);
                skillActionsStringAtLevel = skillActionsStringAtLevel + " <Cooldown>:" + cooldown;

                // The previous string is empty only on the first pass, so level 1 is never
                // reported. The appended cooldown text means the current string is never empty.
                if (!string.IsNullOrEmpty(skillActionsStringAtLevel) && !string.IsNullOrEmpty(skillActionsStringAtPrevLevel)
                    && skillActionsStringAtLevel.Equals(skillActionsStringAtPrevLevel) == true)
                {
                    warnings += "\t\t(****** Warning! Skill level " + i + " effect is same as previous skill level ******)\n";
                }
                skillActionsStringAtPrevLevel = skillActionsStringAtLevel;
            }

            return warnings;
        }

        /// <summary>
        /// Currently, this function assumes that the naming convention for snakkables is "*_skill_basic_#", with 
        /// the number being at the end.
        /// 
        /// It defaults to 0 when a pattern match fails, so debug lines are created.
        /// </summary>
        /// <returns></returns>
        public int GetSkillPopulationIndex()
        {
            // Takes the digits at the very end of skillId and subtracts 1, clamping at 0.
            // "x_skill_basic_3" gives capture "3" and index 2, while "_0" gives -1, clamped to 0.
            // An id with no trailing digits, or digits too large for int, fails TryParse and
            // returns 0 with a warning.
            string pattern = @"\d+$";
            string capture = Regex.Match(skillId, pattern).Value;
            int index = 0;

            if (int.TryParse(capture, out index))
            {
                index -= 1;
                return Math.Max(0, index);
            }
            else
            {
                Debug.LogWarningFormat("[{0}] Could not parse an index from the naming convention for {1}. Defaulting to 0.",
                    GetType().Name, skillId);
                return 0;
            }
        }

        public int GetSkillLevel()
        {
            return currentSkillLevel;
        }

        public bool HasAoeSkillAction()
        {
            for (int i = 0; i < skillActionsList.Count; ++i)
            {
                // Only the AllEnemies target setting counts as area of effect here.
                if (skillActionsList[i].targets == SkillAction.Targets.AllEnemies)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasTauntSkillAction()
        {
            for (int i = 0; i < skillActionsList.Count; ++i)
            {
                if (skillActionsList[i] is TauntSkillAction)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasHealingSkillAction()
        {
            for (int i = 0; i < skillActionsList.Count; ++i)
            {
                if (skillActionsList[i] is HealSkillAction)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasResurrectSkillAction()
        {
            for (int i = 0; i < skillActionsList.Count; ++i)
            {
                if (skillActionsList[i] is ResurrectSkillAction)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks at the configured actions. DidDoDamage looks at the last evaluated list instead.
        /// </summary>
        public bool DoesDamage()
        {
            for (int i = 0; i < skillActionsList.Count; ++i)
            {
                if (skillActionsList[i] is AttackSkillAction)
                {
                    return true;
                }
                else if (skillActionsList[i] is AttackDotSkillAction)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Entries enter skillActionsTriggeredList whether or not their roll succeeded, unless
        /// skipped by chaining. So this reports an attack-type action that was evaluated, not one
        /// that landed.
        /// </summary>
        public bool DidDoDamage()
        {
            for (int i = 0; i < skillActionsTriggeredList.Count; ++i)
            {
                if (skillActionsTriggeredList[i] is AttackSkillAction)
                {
                    return true;
                }
                else if (skillActionsTriggeredList[i] is AttackDotSkillAction)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pushes the level into each action currently in skillActionsList, so it has to be called
        /// after that list is built to reach those components.
        /// </summary>
        public void SetSkillLevel(int skillLevel)
        {
            currentSkillLevel = skillLevel;

            for (int i = 0; i < skillActionsList.Count; ++i)
            {
                skillActionsList[i].SetSkillLevel(skillLevel);
            }
        }

        /// <summary>
        /// These trigger hooks default to false and subclasses override them to opt in.
        /// DoesCombatCardStateHaveRightTags defaults to true, so any card passes unless a subclass
        /// overrides it.
        /// </summary>
        public virtual bool DoesTriggerOnAllyTakeDamage()
        {
            return false;
        }

        public virtual bool DoesTriggerOnSelfTagIn()
        {
            return false;
        }

        public virtual bool DoesTriggerOnEnemyTagIn()
        {
            return false;
        }

        public virtual bool DoesTriggerOnAllyTagIn()
        {
            return false;
        }

        public virtual bool DoesTriggerOnAllyUsedBasicSkill()
        {
            return false;
        }

        public virtual bool DoesTriggerOnAllyUsedSpecialSkill()
        {
            return false;
        }

        public virtual bool DoesCombatCardStateHaveRightTags(CombatCardState combatCardStateToConsider)
        {
            return true;
        }

        public virtual bool DoesTriggerOnTakeDamage()
        {
            return false;
        }

        public virtual bool DoesTriggerOnDeath()
        {
            return false;
        }

        /// <summary>
        /// The base cooldown is 0 at every level. GetSkillWarnings appends this value to each
        /// level's signature.
        /// </summary>
        public virtual int GetCooldownAmount(int levelToCheck)
        {
            return 0;
        }

        public int GetAccumulatorValue()
        {
            return accumulator;
        }

        public void AddToAccumulatorValue(int amount)
        {
            accumulator += amount;
        }


        /// <summary>
        /// Clears the previous evaluation and walks the actions in order. An action is skipped only
        /// when it is chained and the previous action that was evaluated did not proc. A skip
        /// leaves prevSkillActionProced false, so every chained action after it is skipped too. For
        /// example, if A procs, chained B fails and C is chained, C is skipped, while an unchained
        /// D still rolls.
        /// </summary>
        public virtual void EvaluateIfSkillActionsProc(UniqueSkill.UniqueTriggers? uniqueSkillTrigger)
        {
            accumulator = 0;
            skillActionsTriggeredList.Clear();
            bool prevSkillActionProced = false;
            for (int i = 0; i < GetSkillActionsList().Count; ++i)
            {
                SkillAction sa = GetSkillActionsList()[i];

                //If the current skill action is chained, we only want to trigger the effect if the last skill action procced.
                if (sa.chainFromPrevSkillAction && prevSkillActionProced == false)
                {
                    if (combatManager.UseCombatLogString())
                    {
                        combatManager.AddToCombatLog("\t\t" + sa.GetSkillActionName() + " is skipped because it is chained and prev SkillAction failed to trigger");
                    }
                    continue;
                }

                //Check if skill action has a procc. Return true/false
                bool hasSkillActionProced = sa.RollAgainstProcPct();

                //Remember whether this action procced, for any chained action that follows
                if (hasSkillActionProced == true)
                {
                    prevSkillActionProced = true;
                }
                else
                {
                    prevSkillActionProced = false;
                }

                //Always generate target lists for procced effects. This allows us to validate what combat-card-states the skill-action will effect.
                sa.GenerateTargetLists(ownerCombatCardState, inputTargetCombatCardState);

                skillActionsTriggeredList.Add(sa);
            }
        }

        /// <summary>
        /// True whenever any action was evaluated, including ones whose roll failed. It is false
        /// only when the list is empty or every action was skipped by chaining.
        /// </summary>
        public bool DidAnySkillActionsProc()
        {
            return skillActionsTriggeredList.Count > 0;
        }

        //Use in normal to PVP conditions. Execute the skills and clear the cooldown
        public List<SkillActionResult> TriggerSkill(bool isLeaderSkill, bool isPermanant)
        {
            skillActionResultsTriggeredList.Clear();

            bool isSkillProcced = false;
            // This pass has to finish before the loop below, because the decision to drop a result
            // needs the proc status of all actions, including ones later in the list.
            for (int i = 0; i < skillActionsTriggeredList.Count; ++i)
            {
                SkillAction sa = skillActionsTriggeredList[i];

                if (sa.DidProc())
                {
                    isSkillProcced = true;
                }
            }

            //Compile the result lists after all of the effects have been applied this turn, 
            for (int i = 0; i < skillActionsTriggeredList.Count; ++i)
            {
                SkillAction sa = skillActionsTriggeredList[i];

                sa.TriggerAction(ownerCombatCardState);

                SkillActionResult[] specificSARArray = sa.GetSkillActionResultsPool();
                foreach (SkillActionResult sar in specificSARArray)
                {
                    // Only pool slots marked isUsed carry a result; unused slots in the fixed pool
                    // array are ignored.
                    if (sar.isUsed == true)
                    {
                        if (sar.didProc == false && isSkillProcced == true)
                        {
                            //Forcefully applied skill-action is skipped if skill has procced.
                            continue;
                        }

                        // The stamps on each result tell later consumers which card, skill and
                        // action produced it, and whether it is a leader or permanent effect to
                        // remove later.
                        sar.actor = ownerCombatCardState;//Save the actor for the action
                        sar.skillSource = this; //Save what skill triggered this effect 
                        sar.skillActionSource = sa; //Save what skill-action triggered this effect
                        sar.isLeaderSkill = isLeaderSkill; //Determine if we have to remove this later.
                        sar.isPermanant = isPermanant;

                        //If the result is from a leader, or is a permanant effect, the result must be ongoing for that combatant until they leave the field, and then it is removed
                        if (isLeaderSkill || isPermanant)
                        {
                            // A leader or permanent result is also attached to its target as an
                            // ongoing effect, so sar.target must be set by the action.
                            sar.target.AddOngoingEffect(sar);
                        }

                        skillActionResultsTriggeredList.Add(sar); //Save the result to the current list
                    }
                }
            }
            return skillActionResultsTriggeredList;
        }

        /// <summary>
        /// Compares the definition's skillType with each SkillTypes name using exact,
        /// case-sensitive string equality. An unknown string logs an error and returns null without
        /// adding a component, and a null skillType throws on Equals.
        /// </summary>
        public static Skill AddSkillComponent(SkillDefinitionInfo skillDefinitionInfo, GameObject parent)
        {
            if (skillDefinitionInfo.skillType.Equals(Skill.SkillTypes.Basic.ToString()))
            {
                return parent.AddComponent<BasicSkill>();
            }
            else if (skillDefinitionInfo.skillType.Equals(Skill.SkillTypes.Leader.ToString()))
            {
                return parent.AddComponent<LeaderSkill>();
            }
            else if (skillDefinitionInfo.skillType.Equals(Skill.SkillTypes.Environment.ToString()))
            {
                return parent.AddComponent<EnvironmentSkill>();
            }
            else if (skillDefinitionInfo.skillType.Equals(Skill.SkillTypes.Special1.ToString()))
            {
                return parent.AddComponent<SpecialSkill1>();
            }
            else if (skillDefinitionInfo.skillType.Equals(Skill.SkillTypes.Special2.ToString()))
            {
                return parent.AddComponent<SpecialSkill2>();
            }
            else if (skillDefinitionInfo.skillType.Equals(Skill.SkillTypes.Unique1.ToString()))
            {
                return parent.AddComponent<UniqueSkill1>();
            }
            else if (skillDefinitionInfo.skillType.Equals(Skill.SkillTypes.Unique2.ToString()))
            {
                return parent.AddComponent<UniqueSkill2>();
            }

            Debug.LogError("AddSkillComponent failed to find skill type:" + skillDefinitionInfo.skillType);

            return null;
        }

        /// <summary>
        /// Basic, Special1 and Special2 are manual and every other string is not. A null argument
        /// throws on Equals.
        /// </summary>
        public static bool IsManualSkill(string skillString)
        {
            if (skillString.Equals(Skill.SkillTypes.Basic.ToString()))
            {
                return true;
            }
            else if (skillString.Equals(Skill.SkillTypes.Special1.ToString()))
            {
                return true;
            }
            else if (skillString.Equals(Skill.SkillTypes.Special2.ToString()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks AssetBundleManager for the bundle named "icons" and treats a non-empty error string
        /// as failure. Returns null when the icon name is empty, the bundle lookup reports an
        /// error, or the asset is missing or not a Sprite.
        /// </summary>
        public Sprite CreateSkillImageSprite()
        {
            Sprite skillSprite = null;
            string playerBundleName = "icons";
            if (string.IsNullOrEmpty(skillIconName) == false)
            {
                string error = string.Empty;
                AssetBundles.LoadedAssetBundle lAB = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(playerBundleName, out error);
                if (string.IsNullOrEmpty(error) == false)
                {
                    Debug.LogError("CardSkillListItemOrg:" + error);
                }
                else
                {
                    Sprite foundSkillSprite = lAB.m_AssetBundle.LoadAsset(skillIconName, typeof(Sprite)) as Sprite;
                    if (foundSkillSprite != null)
                    {
                        skillSprite = foundSkillSprite;
                    }
                }
            }
            return skillSprite;
        }

        /// <summary>
        /// Writes the component fields back into the definition. skillActions is rebuilt from every
        /// SkillAction found by GetComponentsInChildren, in component order rather than
        /// skillActionsList order, and each action first flushes its own fields into its definition
        /// info.
        /// </summary>
        public virtual void CopyWrapperDataToSkillDefinitionInfo()
        {
            skillDefinitionInfo.skillName = skillName;
            skillDefinitionInfo.skillId = skillId;
            skillDefinitionInfo.skillIconName = skillIconName;
            skillDefinitionInfo.skillType = GetSkillType().ToString();

            if (string.IsNullOrEmpty(cooldownLevelUpCurve) == false && cooldownLevelUpCurve.Equals("None") == false)
            {
                skillDefinitionInfo.cooldownLevelUpCurve = cooldownLevelUpCurve;
            }
            else
            {
                skillDefinitionInfo.cooldownLevelUpCurve = null;
            }

            skillDefinitionInfo.skillActions.Clear();
            // By default Unity's GetComponentsInChildren searches this GameObject and its active
            // children.
            SkillAction[] skillActionsArray = GetComponentsInChildren<SkillAction>();
            foreach (SkillAction sa in skillActionsArray)
            {
                sa.CopyWrapperDataToSkillActionDefinitionInfo();
                SkillActionDefinitionInfo sadi = sa.GetSkillActionDefinitionInfo();
                skillDefinitionInfo.skillActions.Add(sadi);
            }

        }

        /// <summary>
        /// The icon keeps its current value when the definition has none. The old SkillAction
        /// components are destroyed and replaced with one new component per definition entry, in
        /// definition order.
        /// </summary>
        public virtual void CopySkillDefinitionInfoToWrapperData()
        {
            skillName = skillDefinitionInfo.skillName;
            skillId = skillDefinitionInfo.skillId;
            if (string.IsNullOrEmpty(skillDefinitionInfo.skillIconName) == false)
            {
                skillIconName = skillDefinitionInfo.skillIconName;
            }
            if (string.IsNullOrEmpty(skillDefinitionInfo.cooldownLevelUpCurve) == true)
            {
                cooldownLevelUpCurve = "None";
            }
            else
            {
                cooldownLevelUpCurve = skillDefinitionInfo.cooldownLevelUpCurve;
            }

            skillActionsList.Clear();
            SkillAction[] skillActionsArray = GetComponentsInChildren<SkillAction>();
            foreach (SkillAction sa in skillActionsArray)
            {
                // Unity's Destroy takes effect at the end of the frame, so a
                // GetComponentsInChildren call later in the same frame can still find these old
                // components next to the new ones.
                Destroy(sa);
            }
            foreach (SkillActionDefinitionInfo sadi in skillDefinitionInfo.skillActions)
            {
                SkillAction skilAction = AddSkillActionFromSkillActionDefinitionInfo(sadi);
                skillActionsList.Add(skilAction);
            }
        }

        public SkillDefinitionInfo GetSkillDefinitionInfo()
        {
            return skillDefinitionInfo;
        }

        /// <summary>
        /// combatManager is set before CopySkillDefinitionInfoToWrapperData, because each new
        /// action receives it through AddSkillActionFromSkillActionDefinitionInfo.
        /// </summary>
        public void PopulateFromSkillDefinitionInfo(CombatManager myCombatManager, SkillDefinitionInfo sdi, CardDefinitionService cds)
        {
            combatManager = myCombatManager;
            skillDefinitionInfo = sdi;
            cardDefinitionService = cds;
            CopySkillDefinitionInfoToWrapperData();
        }

        public CardDefinitionService GetCardDefinitionService()
        {
            return cardDefinitionService;
        }

        /// <summary>
        /// Matches the definition's skillActionName against each action class's SkillActionName and
        /// adds the first match to this GameObject. An unmatched name logs an error and returns
        /// null, and CopySkillDefinitionInfoToWrapperData adds that null to skillActionsList as it
        /// is.
        /// </summary>
        public SkillAction AddSkillActionFromSkillActionDefinitionInfo(SkillActionDefinitionInfo sadi)
        {
            SkillAction skillAction = null;
            if (sadi.skillActionName.Equals(AttackSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<AttackSkillAction>();
            }
            else if (sadi.skillActionName.Equals(HealSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<HealSkillAction>();
            }
            else if (sadi.skillActionName.Equals(TriggerAllyAttackSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<TriggerAllyAttackSkillAction>();
            }
            else if (sadi.skillActionName.Equals(TauntSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<TauntSkillAction>();
            }
            else if (sadi.skillActionName.Equals(AttackDotSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<AttackDotSkillAction>();
            }
            else if (sadi.skillActionName.Equals(BuffStatSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<BuffStatSkillAction>();
            }
            else if (sadi.skillActionName.Equals(DebuffStatSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<DebuffStatSkillAction>();
            }
            else if (sadi.skillActionName.Equals(AddTurnMeterSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<AddTurnMeterSkillAction>();
            }
            else if (sadi.skillActionName.Equals(RemoveTurnMeterSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<RemoveTurnMeterSkillAction>();
            }
            else if (sadi.skillActionName.Equals(AddStealthSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<AddStealthSkillAction>();
            }
            else if (sadi.skillActionName.Equals(AddStunSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<AddStunSkillAction>();
            }
            else if (sadi.skillActionName.Equals(AddExposedSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<AddExposedSkillAction>();
            }
            else if (sadi.skillActionName.Equals(LeechSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<LeechSkillAction>();
            }
            else if (sadi.skillActionName.Equals(ModifyCooldownSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<ModifyCooldownSkillAction>();
            }
            else if (sadi.skillActionName.Equals(RemoveDebuffSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<RemoveDebuffSkillAction>();
            }
            else if (sadi.skillActionName.Equals(RemoveBuffSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<RemoveBuffSkillAction>();
            }
            else if (sadi.skillActionName.Equals(ResurrectSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<ResurrectSkillAction>();
            }
            else if (sadi.skillActionName.Equals(AddFlagSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<AddFlagSkillAction>();
            }
            else if (sadi.skillActionName.Equals(RemoveFlagSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<RemoveFlagSkillAction>();
            }
            else if (sadi.skillActionName.Equals(TriggerTagSkillAction.SkillActionName))
            {
                skillAction = gameObject.AddComponent<TriggerTagSkillAction>();
            }
            
            if (skillAction != null)
            {
                // Gives the action this skill as its owner. For a DamageSkillAction this also
                // parses derivedStatType and fills any empty slots in its result pool.
                skillAction.PopulateFromSkillActionDefinitionInfo(combatManager, this, sadi);
                return skillAction;
            }
            else
            {
                Debug.LogError("AddSkillActionFromSkillActionDefinitionInfo failed to find skill action named:" + sadi.skillActionName);
            }

            return null;
        }
    }
}
