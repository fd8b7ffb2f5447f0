/*
 * Base for skills that fire by trigger rather than by hand. Each skill action is tied to triggers
 * such as taking damage, an ally tagging in or death, and the DoesTriggerOn queries report whether
 * any action answers a given trigger. EvaluateIfSkillActionsProc rolls only the actions tied to
 * the trigger that happened and respects chained actions. The mapping is converted to and from the
 * skill definition by action index, so both directions depend on the action list keeping its
 * order.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.characterEditor;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public abstract class UniqueSkill : Skill
    {
        /// <summary>
        /// The names are stored as strings in the definition and parsed back by name, so renaming a
        /// member breaks stored data that uses the old name.
        /// </summary>
        public enum UniqueTriggers
        {
            AlwaysOn,OnTakeDamage,OnAllyTakeDamage,OnAllyUsesBasicSkill,OnAllyUsesSpecialSkill,OnDeath,OnAllyTagIn,OnMeTagIn,OnEnemyTagIn
        }

        public List<TriggeredSkillActions> triggeredSkillActions;
        /// <summary>
        /// An empty list means any ally qualifies.
        /// </summary>
        [CE_CharacterTags]
        public List<string> skillTriggerRequiredTags = new List<string>();

        protected UniqueSkill() : base()
        {
        }

        public override bool IsManualType()
        {
            return false;
        }

        /// <summary>
        /// Unlike the trigger queries below, this does not check the skill level, so a level-0
        /// skill with an always-on action still returns true.
        /// </summary>
        public bool HasAlwaysOnSkillAction()
        {
            if (triggeredSkillActions == null) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.AlwaysOn) return true;
            }

            return false;
        }

        /// <summary>
        /// Each DoesTriggerOn query returns false when there is no mapping or the level is 0 or
        /// less. Otherwise it returns true if any entry uses the matching trigger.
        /// </summary>
        public override bool DoesTriggerOnAllyTakeDamage()
        {
            if (triggeredSkillActions == null) return false;
            if(currentSkillLevel <=0) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.OnAllyTakeDamage) return true;
            }

            return false;
        }
        
        public override bool DoesTriggerOnSelfTagIn()
        {
            if (triggeredSkillActions == null) return false;
            if(currentSkillLevel <=0) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.OnMeTagIn) return true;
            }

            return false;
        }

        public override bool DoesTriggerOnAllyTagIn()
        {
            if (triggeredSkillActions == null) return false;
            if(currentSkillLevel <=0) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.OnAllyTagIn) return true;
            }

            return false;
        }
        
        public override bool DoesTriggerOnEnemyTagIn()
        {
            if (triggeredSkillActions == null) return false;
            if(currentSkillLevel <=0) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.OnEnemyTagIn) return true;
            }

            return false;
        }

        /// <summary>
        /// An empty tag list accepts every ally, even at level 0, because that check comes before
        /// the level check. Otherwise the ally needs at least one required tag: required ["a","b"]
        /// with ally tags ["b"] gives true.
        /// </summary>
        public override bool DoesCombatCardStateHaveRightTags(CombatCardState allyToConsider)
        {
            if (skillTriggerRequiredTags.Count <= 0) return true;
            if(currentSkillLevel <=0) return false;
            for (var i = 0; i < skillTriggerRequiredTags.Count; i++)
            {
                if (allyToConsider.cardDefinitionInfo.tags.Contains(skillTriggerRequiredTags[i]))
                    return true;
            }

            return false;
        }

        public override bool DoesTriggerOnAllyUsedBasicSkill()
        {
            if (triggeredSkillActions == null) return false;
            if(currentSkillLevel <=0) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.OnAllyUsesBasicSkill) return true;
            }

            return false;
        }

        public override bool DoesTriggerOnAllyUsedSpecialSkill()
        {
            if (triggeredSkillActions == null) return false;
            if(currentSkillLevel <=0) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.OnAllyUsesSpecialSkill) return true;
            }

            return false;
        }

        public override bool DoesTriggerOnTakeDamage()
        {
            if (triggeredSkillActions == null) return false;
            if(currentSkillLevel <=0) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.OnTakeDamage) return true;
            }

            return false;
        }

        public override bool DoesTriggerOnDeath()
        {
            if (triggeredSkillActions == null) return false;
            if(currentSkillLevel <=0) return false;
            foreach (var tsa in triggeredSkillActions)
            {
                if (tsa.trigger == UniqueTriggers.OnDeath) return true;
            }

            return false;
        }

        /// <summary>
        /// IndexOf returns -1 for an action that is not in the list.
        /// </summary>
        private int GetIndexForSkillAction(SkillAction skillAction)
        {
            return GetSkillActionsList().IndexOf(skillAction);
        }
        
        /// <summary>
        /// Flattens the mapping into one record per trigger and action pair. For example, actions
        /// [A, B, C] with OnTakeDamage → [A, C] and OnDeath → [B] give (OnTakeDamage, 0),
        /// (OnTakeDamage, 2), (OnDeath, 1).
        /// </summary>
        public override void CopyWrapperDataToSkillDefinitionInfo()
        {
            base.CopyWrapperDataToSkillDefinitionInfo();
            // An empty tag list is stored as null; a non-empty one is stored as the same list
            // object, not a copy.
            if (skillTriggerRequiredTags.Count > 0)
                skillDefinitionInfo.skillTriggerRequiredTags = skillTriggerRequiredTags;
            else
                skillDefinitionInfo.skillTriggerRequiredTags = null;
            
            if (triggeredSkillActions != null && triggeredSkillActions.Count > 0)
            {
                skillDefinitionInfo.uniqueTriggerData = new List<UniqueTriggerData>();
                foreach (var tsa in triggeredSkillActions)
                {
                    foreach (var sa in tsa.triggeredSkillActions)
                    {
                        var newTriggerData = new UniqueTriggerData();
                        newTriggerData.uniqueTrigger = tsa.trigger.ToString();
                        newTriggerData.skillActionIndex = GetIndexForSkillAction(sa);
                        skillDefinitionInfo.uniqueTriggerData.Add(newTriggerData);
                    }
                }
            }
            else
            {
                skillDefinitionInfo.uniqueTriggerData = null;
            }
        }

        /// <summary>
        /// One stored link: the trigger's enum name and the action's position in the skill's action
        /// list.
        /// </summary>
        [System.Serializable]
        public class UniqueTriggerData
        {
            public string uniqueTrigger;
            public int skillActionIndex;
        }
        
        [System.Serializable]
        public class TriggeredSkillActions
        {
            public UniqueTriggers trigger;
            public List<SkillAction> triggeredSkillActions;
        }

        /// <summary>
        /// Regroups the stored records by trigger, in the order each trigger first appears, so the
        /// earlier example round-trips to the same two entries. Tags are replaced only when stored,
        /// so a null keeps the current list.
        /// </summary>
        public override void CopySkillDefinitionInfoToWrapperData()
        {
            base.CopySkillDefinitionInfoToWrapperData();
            if (skillDefinitionInfo.skillTriggerRequiredTags != null)
            {
                skillTriggerRequiredTags = skillDefinitionInfo.skillTriggerRequiredTags;
            }

            if (skillDefinitionInfo.uniqueTriggerData != null)
            {
                // The mapping is rebuilt from scratch, so any entries present before this call are
                // dropped.
                triggeredSkillActions = new List<TriggeredSkillActions>();
                foreach (var triggerData in skillDefinitionInfo.uniqueTriggerData)
                {
                    TriggeredSkillActions foundTsa = null;
                    // A name that is not a UniqueTriggers member makes Enum.Parse throw.
                    var enumVal = ((UniqueTriggers)(System.Enum.Parse(typeof(UniqueTriggers), triggerData.uniqueTrigger)));
                    foreach (var triggeredSkillAction in triggeredSkillActions)
                    {
                        if (triggeredSkillAction.trigger == enumVal)
                        {
                            foundTsa = triggeredSkillAction;
                        }
                    }

                    // Only the first record for a trigger creates an entry, so each trigger ends
                    // up with at most one entry.
                    if (foundTsa == null)
                    {
                        foundTsa = new TriggeredSkillActions();
                        foundTsa.trigger = enumVal;
                        foundTsa.triggeredSkillActions = new List<SkillAction>();
                        triggeredSkillActions.Add(foundTsa);
                    }

                    // The stored index must fall inside the action list; an out-of-range index,
                    // including -1, throws here.
                    var skillActionMatch = GetSkillActionsList()[triggerData.skillActionIndex];
                    foundTsa.triggeredSkillActions.Add(skillActionMatch);
                }
            }
        }

        /// <summary>
        /// Returns the trigger of the first entry that contains the action, or null if none does.
        /// An action linked to several triggers reports only the earliest one.
        /// </summary>
        public UniqueTriggers? GetTriggerForSkillAction(SkillAction skillAction)
        {
            if (triggeredSkillActions == null) return null;
            foreach (var triggeredSkillAction in triggeredSkillActions)
            {
                if (triggeredSkillAction.triggeredSkillActions.Contains(skillAction))
                {
                    return triggeredSkillAction.trigger;
                }
            }

            return null;
        }

        private bool DoesSkillActionUseThisTrigger(SkillAction skillAction, UniqueTriggers trigger)
        {
            foreach (var triggeredSkillAction in triggeredSkillActions)
            {
                if (triggeredSkillAction.trigger == trigger && triggeredSkillAction.triggeredSkillActions.Contains(skillAction) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the accumulator and the triggered list, then rolls each action tied to the given
        /// trigger and collects the ones that fire. A null trigger is logged as an error and left
        /// to the base evaluation.
        /// </summary>
        public override void EvaluateIfSkillActionsProc(UniqueTriggers? uniqueSkillTrigger)
        {
            if (uniqueSkillTrigger == null)
            {
                Debug.LogError("Unique Skill with no trigger?");
                base.EvaluateIfSkillActionsProc(null);
                return;
            }
            accumulator = 0;
            skillActionsTriggeredList.Clear();
            
            var prevSkillActionTriggered = false;
            
            for (var i = 0; i < GetSkillActionsList().Count; i++)
            {
                SkillAction skillAction = GetSkillActionsList()[i];
                // A chained action is skipped, with no roll and no target lists, when the previous
                // action did not fire. Skipping leaves the flag false, so with [A, B chained, C
                // chained] and A failing, neither B nor C rolls.
                if(skillAction.chainFromPrevSkillAction && !prevSkillActionTriggered)
                {
                    if (combatManager.UseCombatLogString())
                    {
                        combatManager.AddToCombatLog("\t\t" + skillAction.GetSkillActionName() +
                                                     " is skipped because it is chained and prev SkillAction failed to trigger");
                    }
                }
                else
                {
                bool succeded = false;
                    // An action not tied to this trigger counts as not fired, which also blocks a
                    // chained action right after it.
                    if (DoesSkillActionUseThisTrigger(skillAction, (UniqueTriggers) uniqueSkillTrigger))
                    {
                        succeded = skillAction.RollAgainstProcPct();
                    }
                                    
                                    if (succeded)
                                    {
                                        skillActionsTriggeredList.Add(skillAction);
                                        prevSkillActionTriggered = true;
                                    }
                                    else
                                    {
                                        prevSkillActionTriggered = false;
                                    }

                                    // Targets are built for every action that was not skipped,
                                    // whether or not its roll succeeded.
                                    skillAction.GenerateTargetLists(ownerCombatCardState, inputTargetCombatCardState);
                }
            }
        }
    }
}
