using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    /// <summary>
    /// Runs one battle: it holds the combatants, advances their turn meters, steps the active
    /// combatant through ActiveCombatantStates, queues and resolves skills, applies their results
    /// and reports them through its events. The battle rules live in CombatCardState, Skill and
    /// SkillAction; this class only orders and joins them.
    ///
    /// Each side may have one tag combatant (the reserve, which also holds the party's leader
    /// skill). It stays off the field: it is never picked to act, never targeted and does not
    /// count for its side; it fills its turn meter and recovers health until it is swapped in.
    /// </summary>
    public class CombatManager : MonoBehaviour
    {
        public enum ActiveCombatantStates
        {
            NoActiveCombatant,
            ProcessOngoingEffects,
            PrepareForSelectSkillAndTarget,
            WaitForSelectSkillAndTarget,
            UseSkill,
            ProcessSkillAction,
            DecrementOngoingEffectsDuration,
            EndActiveCombatantTurn
        }

        public event Action<Skill> OnStartNewSkillResolution;
        public event Action<SkillActionResult> OnSkillActionResultResolved;
        public event Action<CombatCardState> OnCharacterMissedTurnDueToStun;
        public event Action<CombatCardState> OnCharacterTagged;
        public event Action<CombatCardState> OnCharacterDied;
        public event Action<CombatCardState> OnIterateTime;

        /// <summary>
        /// A skill waiting to be resolved, with the trigger that queued it (null for a skill used
        /// by hand) and the target it had when queued.
        /// </summary>
        private class QueuedSkill
        {
            public Skill skill;
            public UniqueSkill.UniqueTriggers? trigger;
            public CombatCardState inputTarget;
        }

        /// <summary>
        /// The turn meter value at which a combatant takes its turn; each tick of time adds its
        /// speed.
        /// </summary>
        private const int MAX_TURN_METER = 1000;

        private CardRulesService cardRulesService;
        private CardDefinitionService cardDefinitionService;
        private int maxTurnsPerCombatant;
        private long combatSeed;
        private System.Random random;
        private int rngPullCount;
        private int rngPullLastValue;

        private bool useCombatLogging;
        private StringBuilder combatLog = new StringBuilder();

        private TimeService timeService;
        private CombatResultsLogInfo combatResultsLogInfo;
        private long combatStartTimeStamp;

        private List<CombatCardState> combatants = new List<CombatCardState>();
        private Dictionary<CombatCardState.CardOwnerTypes, CombatCardState> taggedCombatants = new Dictionary<CombatCardState.CardOwnerTypes, CombatCardState>();
        private int nextCombatantIndex;

        private ActiveCombatantStates activeCombatantState = ActiveCombatantStates.NoActiveCombatant;
        private CombatCardState activeCombatant;
        private bool activeCombatantTurnSpent;

        private Queue<QueuedSkill> skillQueue = new Queue<QueuedSkill>();
        private List<string> environmentTags;

        private int totalDamage;
        private int totalHealed;

        #region Set-up

        /// <summary>
        /// The seed fixes every random number of the battle, so the same seed and the same
        /// combatants give the same battle.
        /// </summary>
        public void Initialize(CardRulesService cardRules, CardDefinitionService cardDefinitions, int maxTurns, long seed, bool logging)
        {
            cardRulesService = cardRules;
            cardDefinitionService = cardDefinitions;
            maxTurnsPerCombatant = maxTurns;
            combatSeed = seed;
            random = new System.Random((int)(seed ^ (seed >> 32)));
            rngPullCount = 0;
            rngPullLastValue = 0;
            useCombatLogging = logging;
            combatLog.Length = 0;

            AddToCombatLog("Combat initialized with seed " + seed);
        }

        public void InitializeCombatResultsLogData(string playerId, TimeService time, string pvpOpponentId, string missionId)
        {
            timeService = time;
            combatStartTimeStamp = GetTimeStamp();
            combatResultsLogInfo = new CombatResultsLogInfo();
            combatResultsLogInfo.Initialize(playerId, combatSeed, combatStartTimeStamp, pvpOpponentId, missionId);
        }

        public void Reset()
        {
            combatants.Clear();
            taggedCombatants.Clear();
            nextCombatantIndex = 0;
            skillQueue.Clear();
            environmentTags = null;
            activeCombatant = null;
            activeCombatantTurnSpent = false;
            activeCombatantState = ActiveCombatantStates.NoActiveCombatant;
            totalDamage = 0;
            totalHealed = 0;
        }

        /// <summary>
        /// Creates the card's combat state under this object. A tag combatant becomes its side's
        /// reserve (and leader).
        /// </summary>
        public CombatCardState AddCombatant(CombatCardState.CardOwnerTypes owner, CardStateInfo csi, bool useMaxAllowedSkillsIfNotSet, bool isTagCombatant, bool isBorrowed)
        {
            GameObject go = new GameObject(csi.cardDefinitionInfo.cardDefinitionID);
            go.transform.SetParent(transform);
            CombatCardState ccs = go.AddComponent<CombatCardState>();

            int index = nextCombatantIndex++;
            // PrepareforCombat gives the state its services and card data, which CreateSkills
            // needs; it is run again once the skills and effect slots exist.
            ccs.PrepareforCombat(this, cardDefinitionService, cardRulesService, owner, MAX_TURN_METER, index, csi, useMaxAllowedSkillsIfNotSet);
            ccs.CreateSkills();
            ccs.PrepareforCombat(this, cardDefinitionService, cardRulesService, owner, MAX_TURN_METER, index, csi, useMaxAllowedSkillsIfNotSet);

            ccs.isBorrowed = isBorrowed;
            ccs.stageIndex = CountCombatants(owner);
            ccs.canLeaveTagArea = false;

            combatants.Add(ccs);
            if (isTagCombatant)
            {
                taggedCombatants[owner] = ccs;
            }

            if (UseCombatLogString())
            {
                AddToCombatLog("\n" + ccs.GetNameForLog() + " joins the combat" + (isTagCombatant ? " as tag combatant" : ""));
            }

            if (combatResultsLogInfo != null)
            {
                combatResultsLogInfo.LogCombatantJoined(ccs, GetTimeStamp());
            }

            return ccs;
        }

        /// <summary>
        /// Takes the first combatant of that card and owner out of the battle and returns it
        /// (null if there is none). Its object is left for the caller to destroy.
        /// </summary>
        public CombatCardState RemoveCombatant(CardDefinitionInfo cardDefinitionInfo, CombatCardState.CardOwnerTypes owner)
        {
            for (int i = 0; i < combatants.Count; i++)
            {
                CombatCardState ccs = combatants[i];
                if (ccs.cardOwner == owner && ccs.cardDefinitionInfo.cardDefinitionID.Equals(cardDefinitionInfo.cardDefinitionID))
                {
                    combatants.RemoveAt(i);
                    if (GetTaggedCombatant(owner) == ccs)
                    {
                        taggedCombatants.Remove(owner);
                    }
                    if (activeCombatant == ccs)
                    {
                        activeCombatant = null;
                    }

                    if (UseCombatLogString())
                    {
                        AddToCombatLog("\n" + ccs.GetNameForLog() + " leaves the combat");
                    }
                    return ccs;
                }
            }

            return null;
        }

        #endregion

        #region Start

        public void BeginCombat()
        {
            activeCombatant = null;
            activeCombatantTurnSpent = false;
            activeCombatantState = ActiveCombatantStates.NoActiveCombatant;

            if (UseCombatLogString())
            {
                AddToCombatLog("\nCombat begins");
                LogCombatants();
            }
        }

        /// <summary>
        /// For runs without a battle stage: applies both sides' leader and always-on unique skills
        /// itself, except for the cards named in cardsToDisableSkills, then begins.
        /// </summary>
        public void BeginCombat(List<string> cardsToDisableSkills)
        {
            foreach (CombatCardState.CardOwnerTypes owner in new[] { CombatCardState.CardOwnerTypes.Player, CombatCardState.CardOwnerTypes.Enemy })
            {
                CombatCardState leader = GetTaggedCombatant(owner);
                if (leader != null && !IsSkillDisabled(leader, cardsToDisableSkills))
                {
                    ApplyLeaderSkills(owner);
                }

                foreach (CombatCardState ccs in combatants)
                {
                    if (ccs.cardOwner == owner && IsSkillDisabled(ccs, cardsToDisableSkills))
                    {
                        ccs.InitialEffectsHaveBeenApplied();
                    }
                }
                ApplyAlwaysOnUniqueSkills(owner);
            }

            BeginCombat();
        }

        private bool IsSkillDisabled(CombatCardState ccs, List<string> cardsToDisableSkills)
        {
            return cardsToDisableSkills != null && cardsToDisableSkills.Contains(ccs.cardDefinitionInfo.cardDefinitionID);
        }

        /// <summary>
        /// The side's tag combatant uses its leader skill on the party, once.
        /// </summary>
        public void ApplyLeaderSkills(CombatCardState.CardOwnerTypes owner)
        {
            CombatCardState leader = GetTaggedCombatant(owner);
            if (leader != null && leader.HasLeaderSkill() && !leader.IsPartyLeader())
            {
                leader.UseLeaderSkill();
            }
        }

        /// <summary>
        /// The side's combatants on the field use their always-on unique skills, once each.
        /// </summary>
        public void ApplyAlwaysOnUniqueSkills(CombatCardState.CardOwnerTypes owner)
        {
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.cardOwner == owner && IsOnField(ccs) && ccs.IsAlive() && !ccs.HasAppliedInitialEffects())
                {
                    ccs.UseAlwaysOnUniqueSkills();
                    ccs.InitialEffectsHaveBeenApplied();
                }
            }
        }

        /// <summary>
        /// The side's combatants on the field use their environment skills for these tags. The
        /// tags are kept for combatants that tag in later.
        /// </summary>
        public void ApplyEnvironmentSkills(CombatCardState.CardOwnerTypes owner, List<string> tags)
        {
            environmentTags = tags;
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.cardOwner == owner && IsOnField(ccs) && ccs.IsAlive())
                {
                    ccs.UseEnvironmentSkill(tags);
                }
            }
        }

        #endregion

        #region Turn loop

        public ActiveCombatantStates GetActiveCombatantState()
        {
            return activeCombatantState;
        }

        public CombatCardState.CardOwnerTypes GetOwnerOfActiveCombatant()
        {
            return activeCombatant != null ? activeCombatant.cardOwner : CombatCardState.CardOwnerTypes.Player;
        }

        /// <summary>
        /// Moves the turn on by one state. Leaving ProcessSkillAction resolves any skill still
        /// queued; leaving EndActiveCombatantTurn spends the combatant's turn meter.
        /// </summary>
        public void NextActiveCombatantState()
        {
            switch (activeCombatantState)
            {
                case ActiveCombatantStates.NoActiveCombatant:
                    if (activeCombatant != null)
                    {
                        activeCombatantState = ActiveCombatantStates.ProcessOngoingEffects;
                    }
                    break;
                case ActiveCombatantStates.ProcessOngoingEffects:
                    activeCombatantState = ActiveCombatantStates.PrepareForSelectSkillAndTarget;
                    break;
                case ActiveCombatantStates.PrepareForSelectSkillAndTarget:
                    activeCombatantState = ActiveCombatantStates.WaitForSelectSkillAndTarget;
                    break;
                case ActiveCombatantStates.WaitForSelectSkillAndTarget:
                    activeCombatantState = ActiveCombatantStates.UseSkill;
                    break;
                case ActiveCombatantStates.UseSkill:
                    activeCombatantState = ActiveCombatantStates.ProcessSkillAction;
                    break;
                case ActiveCombatantStates.ProcessSkillAction:
                    ResolveAllQueuedSkills();
                    activeCombatantState = ActiveCombatantStates.DecrementOngoingEffectsDuration;
                    break;
                case ActiveCombatantStates.DecrementOngoingEffectsDuration:
                    activeCombatantState = ActiveCombatantStates.EndActiveCombatantTurn;
                    break;
                case ActiveCombatantStates.EndActiveCombatantTurn:
                    EndActiveCombatantTurn();
                    activeCombatantState = ActiveCombatantStates.NoActiveCombatant;
                    break;
            }
        }

        /// <summary>
        /// For an active combatant that cannot act (stunned, or killed by its ongoing effects):
        /// the turn is spent and the state goes straight to ProcessSkillAction, so skills its
        /// effects queued still resolve.
        /// </summary>
        public void NextActiveCombatantStateForStun()
        {
            if (activeCombatant != null)
            {
                if (activeCombatant.IsAlive())
                {
                    if (UseCombatLogString())
                    {
                        AddToCombatLog("\t" + activeCombatant.GetNameForLog() + " misses its turn due to stun");
                    }
                    if (OnCharacterMissedTurnDueToStun != null)
                    {
                        OnCharacterMissedTurnDueToStun(activeCombatant);
                    }
                }

                activeCombatant.DecrementTurnMeter(true);
                activeCombatantTurnSpent = true;
            }

            activeCombatantState = ActiveCombatantStates.ProcessSkillAction;
        }

        private void EndActiveCombatantTurn()
        {
            if (activeCombatant != null)
            {
                if (!activeCombatantTurnSpent)
                {
                    activeCombatant.DecrementTurnMeter(false);
                }
                activeCombatant.hasMoved = true;

                if (UseCombatLogString())
                {
                    AddToCombatLog("\t" + activeCombatant.GetNameForLog() + " ends its turn");
                }
            }

            activeCombatant = null;
            activeCombatantTurnSpent = false;
        }

        /// <summary>
        /// Returns the combatant on the field whose turn meter is full (the fullest one, the first
        /// added on a tie) and makes it the active combatant, or null when nobody is ready.
        /// </summary>
        public CombatCardState PickActiveCombatant()
        {
            CombatCardState picked = null;
            foreach (CombatCardState ccs in combatants)
            {
                if (IsOnField(ccs) && ccs.IsAlive() && ccs.turnMeter >= ccs.maxTurnMeter)
                {
                    if (picked == null || ccs.turnMeter > picked.turnMeter)
                    {
                        picked = ccs;
                    }
                }
            }

            activeCombatant = picked;
            activeCombatantTurnSpent = false;

            if (picked != null && UseCombatLogString())
            {
                AddToCombatLog("\n" + picked.GetNameForLog() + " is the active combatant");
            }

            return picked;
        }

        /// <summary>
        /// One tick of time: every living combatant's turn meter moves on by its speed. A tag
        /// combatant fills its meter only up to full and recovers health meanwhile.
        /// </summary>
        public void IterateTime()
        {
            foreach (CombatCardState ccs in combatants)
            {
                if (!ccs.IsAlive())
                {
                    continue;
                }

                if (IsOnField(ccs))
                {
                    ccs.IncrementTurnMeter();
                }
                else
                {
                    if (ccs.turnMeter < ccs.maxTurnMeter)
                    {
                        ccs.IncrementTurnMeter();
                    }
                    ccs.HealRecoverableDamage();
                }

                if (OnIterateTime != null)
                {
                    OnIterateTime(ccs);
                }
            }
        }

        /// <summary>
        /// Applies the active combatant's ongoing effects. False means it cannot act this turn:
        /// it is stunned or they killed it.
        /// </summary>
        public bool ProcessOngoingEffectForActiveCombatant()
        {
            if (activeCombatant == null)
            {
                return false;
            }

            activeCombatant.ProcessOngoingEffects();

            if (!activeCombatant.IsAlive())
            {
                return false;
            }

            return !activeCombatant.HasOngoingStunEffect();
        }

        public void ClearExpiredOngoingEffectsForActiveCombatant()
        {
            if (activeCombatant != null)
            {
                activeCombatant.ClearExpiredOngoingEffects();
            }
        }

        /// <summary>
        /// Queues the skill against the target. With resolveNow every queued skill is resolved at
        /// once; otherwise ProcessSkillAction resolves them one by one.
        /// </summary>
        public void ActiveCombatantUseSkill(Skill skill, CombatCardState target, bool resolveNow)
        {
            if (skill == null)
            {
                return;
            }

            skill.SetInputTarget(target);
            AddSkillToQueue(skill, null);

            if (resolveNow)
            {
                ResolveAllQueuedSkills();
            }
        }

        /// <summary>
        /// The active combatant tags out when it should, and otherwise uses a random manual skill
        /// on a random valid target.
        /// </summary>
        public void ActiveCombatantUseRandomSkill(bool resolveNow)
        {
            if (activeCombatant == null || !activeCombatant.IsAlive())
            {
                return;
            }

            if (ShouldActiveCombatantTag())
            {
                SwapActiveCharacterWithTagCharacter();
            }

            Skill skill = activeCombatant.GetRandomManualSkill();
            ActiveCombatantUseSkill(skill, null, resolveNow);
        }

        public CombatCardState GetNextPlayerCombatCardToAct()
        {
            if (activeCombatant != null && activeCombatant.cardOwner == CombatCardState.CardOwnerTypes.Player)
            {
                return activeCombatant;
            }

            CombatCardState next = null;
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.cardOwner == CombatCardState.CardOwnerTypes.Player && IsOnField(ccs) && ccs.IsAlive())
                {
                    if (next == null || ccs.turnMeter > next.turnMeter)
                    {
                        next = ccs;
                    }
                }
            }
            return next;
        }

        #endregion

        #region Skill queue

        public void AddSkillToQueue(Skill skill, UniqueSkill.UniqueTriggers? trigger)
        {
            if (skill == null)
            {
                return;
            }

            QueuedSkill queued = new QueuedSkill();
            queued.skill = skill;
            queued.trigger = trigger;
            queued.inputTarget = skill.GetInputTarget();
            skillQueue.Enqueue(queued);
        }

        public bool HasSkillsWaitingToBeResolved()
        {
            return skillQueue.Count > 0;
        }

        /// <summary>
        /// Resolves the next queued skill: its owner uses it, every result is applied to its
        /// target and told to the view, and allies and tags it asks for are triggered. Returns the
        /// skill's owner.
        /// </summary>
        public CombatCardState StartNewSkillResolution()
        {
            if (skillQueue.Count == 0)
            {
                return null;
            }

            QueuedSkill queued = skillQueue.Dequeue();
            Skill skill = queued.skill;
            CombatCardState owner = skill.GetOwner();

            bool isDeathTrigger = queued.trigger.HasValue && queued.trigger.Value == UniqueSkill.UniqueTriggers.OnDeath;
            if (!owner.IsAlive() && !isDeathTrigger)
            {
                if (UseCombatLogString())
                {
                    AddToCombatLog("\t" + owner.GetNameForLog() + " is dead and cannot use " + skill.skillName);
                }
                return owner;
            }

            CombatCardState inputTarget = queued.inputTarget;
            if (inputTarget != null && !inputTarget.IsAlive())
            {
                inputTarget = null;
            }
            skill.SetInputTarget(inputTarget);

            if (UseCombatLogString())
            {
                AddToCombatLog("\n" + owner.GetNameForLog() + " uses " + skill.skillName + " (" + skill.GetSkillType() + ")" +
                               (inputTarget != null ? " on " + inputTarget.GetNameForLog() : ""));
            }

            if (OnStartNewSkillResolution != null)
            {
                OnStartNewSkillResolution(skill);
            }

            skill.EvaluateIfSkillActionsProc(queued.trigger);

            if (combatResultsLogInfo != null)
            {
                combatResultsLogInfo.LogSkillUsed(skill, GetTimeStamp());
            }

            // Read before UseSkill, which clears the skill's input target.
            inputTarget = skill.GetInputTarget();

            List<SkillActionResult> results = owner.UseSkill(skill);
            if (results != null)
            {
                // Copied, as the list is the skill's own and reactions may trigger it again.
                foreach (SkillActionResult result in new List<SkillActionResult>(results))
                {
                    ResolveSkillActionResult(result, inputTarget);
                }
            }

            return owner;
        }

        private void ResolveAllQueuedSkills()
        {
            while (skillQueue.Count > 0)
            {
                StartNewSkillResolution();
            }
        }

        private void ResolveSkillActionResult(SkillActionResult result, CombatCardState inputTarget)
        {
            if (result.target != null)
            {
                result.target.ApplySkillActionResult(result);
            }

            TellViewAboutSkillActionResult(result);

            if (result.allyToTrigger != null && result.allyToTrigger.IsAlive())
            {
                Skill allySkill = result.allyToTrigger.GetBasicSkill();
                if (allySkill != null)
                {
                    if (UseCombatLogString())
                    {
                        AddToCombatLog("\t" + result.allyToTrigger.GetNameForLog() + " is triggered to attack");
                    }
                    allySkill.SetInputTarget(inputTarget);
                    AddSkillToQueue(allySkill, null);
                }
            }

            if (result.targetToTriggerTag != null)
            {
                CombatCardState tagCombatant = GetTaggedCombatant(result.targetToTriggerTag.cardOwner);
                if (tagCombatant != null && tagCombatant != result.targetToTriggerTag && tagCombatant.IsAlive())
                {
                    SwapCombatants(result.targetToTriggerTag, tagCombatant);
                }
            }
        }

        /// <summary>
        /// Reports a result to the listeners (the battle view) as a copy, since results live in
        /// pools that are reused.
        /// </summary>
        public void TellViewAboutSkillActionResult(SkillActionResult result)
        {
            if (OnSkillActionResultResolved == null)
            {
                return;
            }

            SkillActionResult copy = new SkillActionResult();
            result.CopyTo(copy);
            copy.skillActionResultFlagAmount = result.skillActionResultFlagAmount;
            OnSkillActionResultResolved(copy);
        }

        #endregion

        #region Tagging

        public CombatCardState GetTaggedCombatant(CombatCardState.CardOwnerTypes owner)
        {
            CombatCardState tagCombatant;
            if (taggedCombatants.TryGetValue(owner, out tagCombatant))
            {
                return tagCombatant;
            }
            return null;
        }

        /// <summary>
        /// True when the active combatant has a living tag combatant whose turn meter has filled.
        /// </summary>
        public bool CanActiveCombatantTag()
        {
            if (activeCombatant == null || !activeCombatant.IsAlive())
            {
                return false;
            }

            CombatCardState tagCombatant = GetTaggedCombatant(activeCombatant.cardOwner);
            return tagCombatant != null && tagCombatant != activeCombatant && tagCombatant.IsAlive() && tagCombatant.canLeaveTagArea;
        }

        /// <summary>
        /// An active combatant with low health tags out for a healthier tag combatant.
        /// </summary>
        public bool ShouldActiveCombatantTag()
        {
            if (!CanActiveCombatantTag())
            {
                return false;
            }

            CombatCardState tagCombatant = GetTaggedCombatant(activeCombatant.cardOwner);
            return CombatCardHasLowHealth(activeCombatant) && tagCombatant.GetHealthPct() > activeCombatant.GetHealthPct();
        }

        /// <summary>
        /// Swaps the active combatant with its tag combatant, which becomes the active combatant.
        /// Returns the skill the incoming combatant uses on tagging in (its basic skill), aimed at
        /// target when one is given; null when the active combatant cannot tag.
        /// </summary>
        public Skill SwapActiveCharacterWithTagCharacter(CombatCardState target = null)
        {
            if (!CanActiveCombatantTag())
            {
                return null;
            }

            CombatCardState incoming = GetTaggedCombatant(activeCombatant.cardOwner);
            SwapCombatants(activeCombatant, incoming);

            Skill skill = incoming.GetBasicSkill();
            if (skill != null && target != null)
            {
                skill.SetInputTarget(target);
            }
            return skill;
        }

        /// <summary>
        /// outgoing leaves the field for the tag area and incoming takes its place. Listeners hear
        /// of it before the swap, while GetTaggedCombatant still answers the incoming one.
        /// </summary>
        private void SwapCombatants(CombatCardState outgoing, CombatCardState incoming)
        {
            CombatCardState.CardOwnerTypes owner = outgoing.cardOwner;

            if (UseCombatLogString())
            {
                AddToCombatLog("\n" + outgoing.GetNameForLog() + " tags out for " + incoming.GetNameForLog());
            }

            if (combatResultsLogInfo != null)
            {
                combatResultsLogInfo.LogCombatantTagged(outgoing, incoming, GetTimeStamp());
            }

            if (OnCharacterTagged != null)
            {
                OnCharacterTagged(outgoing);
            }

            taggedCombatants[owner] = outgoing;
            outgoing.lastCardITaggedWith = incoming;
            incoming.lastCardITaggedWith = outgoing;

            // The leader skill holds only while its owner waits in the tag area.
            if (incoming.IsPartyLeader())
            {
                foreach (CombatCardState ccs in combatants)
                {
                    if (ccs.cardOwner == owner)
                    {
                        ccs.RemoveOngoingEffectFromLeaderSkills();
                    }
                }
            }

            // Leader and permanent effects last until their holder leaves the field.
            outgoing.ClearAllOngoingEffects();
            outgoing.ClearTurnMeter();
            outgoing.canLeaveTagArea = false;

            incoming.ClearRecoverableHealth();
            if (activeCombatant == outgoing)
            {
                activeCombatant = incoming;
            }

            // The incoming combatant's own permanent effects come back with it.
            if (environmentTags != null)
            {
                incoming.UseEnvironmentSkill(environmentTags);
            }
            incoming.UseAlwaysOnUniqueSkills();
            incoming.InitialEffectsHaveBeenApplied();

            incoming.ITaggedIn();
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs == incoming || !IsOnField(ccs))
                {
                    continue;
                }

                if (ccs.cardOwner == owner)
                {
                    ccs.AnAllyTaggedIn(incoming);
                }
                else
                {
                    ccs.AnEnemyTaggedIn(incoming);
                }
            }
        }

        #endregion

        #region Targets

        /// <summary>
        /// The combatants on the field that targets can reach from user, living or dead as the
        /// targets (or skillAction) ask. Enemy targets leave out stealthed enemies that are not
        /// exposed, and are only the taunting enemies if any taunt, unless user ignores stealth or
        /// taunt; areaOfEffect skips both filters. A new list each call.
        /// </summary>
        public List<CombatCardState> GetValidTargetsList(CombatCardState user, SkillAction.Targets targets, SkillAction skillAction = null, bool areaOfEffect = false)
        {
            List<CombatCardState> validTargets = new List<CombatCardState>();
            if (user == null)
            {
                return validTargets;
            }

            bool targetsAllies = targets == SkillAction.Targets.Self ||
                                 targets == SkillAction.Targets.Party ||
                                 targets == SkillAction.Targets.OtherAllies ||
                                 targets == SkillAction.Targets.OneRandomAlly ||
                                 targets == SkillAction.Targets.OneRandomDeadAlly;
            bool targetsDead = targets == SkillAction.Targets.OneRandomDeadAlly ||
                               targets == SkillAction.Targets.OneRandomDeadEnemy;

            foreach (CombatCardState ccs in combatants)
            {
                if (!IsOnField(ccs) || (ccs.cardOwner == user.cardOwner) != targetsAllies)
                {
                    continue;
                }
                if (targets == SkillAction.Targets.Self && ccs != user)
                {
                    continue;
                }
                if (targets == SkillAction.Targets.OtherAllies && ccs == user)
                {
                    continue;
                }

                bool aliveStateMatches;
                if (targetsDead)
                {
                    aliveStateMatches = !ccs.IsAlive();
                }
                else if (skillAction != null)
                {
                    aliveStateMatches = skillAction.DoesAliveStateMatch(ccs);
                }
                else
                {
                    aliveStateMatches = ccs.IsAlive();
                }

                if (aliveStateMatches)
                {
                    validTargets.Add(ccs);
                }
            }

            if (targetsAllies || targetsDead || areaOfEffect)
            {
                return validTargets;
            }

            if (!user.HasThisOngoingEffect(SkillActionResult.SkillActionResultFlag.IgnoreStealth))
            {
                List<CombatCardState> visible = validTargets.FindAll(ccs => !ccs.HasOngoingStealthEffect() || ccs.HasOngoingExposedEffect());
                // Stealth hides a combatant among others, not the last ones left.
                if (visible.Count > 0)
                {
                    validTargets = visible;
                }
            }

            if (!user.HasThisOngoingEffect(SkillActionResult.SkillActionResultFlag.IgnoreTaunt))
            {
                List<CombatCardState> taunting = validTargets.FindAll(ccs => ccs.HasOngoingTauntEffect());
                if (taunting.Count > 0)
                {
                    validTargets = taunting;
                }
            }

            return validTargets;
        }

        #endregion

        #region Outcome

        public bool IsBattleFinished()
        {
            if (!IsAnyoneAliveOnField(CombatCardState.CardOwnerTypes.Player) || !IsAnyoneAliveOnField(CombatCardState.CardOwnerTypes.Enemy))
            {
                return true;
            }

            return HasReachedTurnLimit();
        }

        /// <summary>
        /// The player wins when no enemy stands on the field and some of the player's combatants
        /// do. Running out of turns is a loss.
        /// </summary>
        public bool DidPlayerWin()
        {
            return IsAnyoneAliveOnField(CombatCardState.CardOwnerTypes.Player) && !IsAnyoneAliveOnField(CombatCardState.CardOwnerTypes.Enemy);
        }

        /// <summary>
        /// 0 for a loss; for a win 3 stars less one per fallen player combatant, at least 1.
        /// </summary>
        public int GetNumberOfPlayerStars()
        {
            if (!DidPlayerWin())
            {
                return 0;
            }

            int fallen = 0;
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.cardOwner == CombatCardState.CardOwnerTypes.Player && !ccs.IsAlive())
                {
                    fallen++;
                }
            }
            return Mathf.Max(1, MonocleGameConstants.MAX_MISSION_STARS - fallen);
        }

        public void DebugWinBattle()
        {
            AddToCombatLog("\nDebug: every enemy is defeated");
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.cardOwner == CombatCardState.CardOwnerTypes.Enemy)
                {
                    ccs.health = 0;
                }
            }
        }

        public void EndCombat(double autoplayTime)
        {
            bool playerWon = DidPlayerWin();
            long timeStamp = GetTimeStamp();

            if (combatResultsLogInfo != null)
            {
                combatResultsLogInfo.EndCombat(playerWon, timeStamp, (timeStamp - combatStartTimeStamp) / 1000,
                    autoplayTime, totalDamage, totalHealed, rngPullLastValue, rngPullCount);
            }

            if (UseCombatLogString())
            {
                AddToCombatLog("\nCombat ends: " + (playerWon ? "player wins" : "player loses") +
                               ", total damage " + totalDamage + ", total healed " + totalHealed +
                               ", random numbers drawn " + rngPullCount);
                LogCombatants();
            }

            skillQueue.Clear();
            activeCombatant = null;
            activeCombatantState = ActiveCombatantStates.NoActiveCombatant;
        }

        public CombatResultsLogInfo GetCombatResultsLogInfo()
        {
            return combatResultsLogInfo;
        }

        public float GetPlayerAverageSkillLevel()
        {
            int total = 0;
            int count = 0;
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.cardOwner != CombatCardState.CardOwnerTypes.Player)
                {
                    continue;
                }

                foreach (Skill skill in ccs.GetWholeSkillsList())
                {
                    if (skill.IsSkillUnlocked())
                    {
                        total += skill.GetSkillLevel();
                        count++;
                    }
                }
            }
            return count > 0 ? (float)total / count : 0;
        }

        /// <summary>
        /// Writes the combatants' stats (CSV) and the combat log to path.
        /// </summary>
        public void OutputCombatLogsToFile(string path)
        {
            StringBuilder output = new StringBuilder();
            output.AppendLine(CombatCardState.GetStatsStringHeaderForLogCSV());
            foreach (CombatCardState ccs in combatants)
            {
                output.AppendLine(ccs.GetStatsStringForLogCSV());
            }
            output.AppendLine();
            output.Append(combatLog.ToString());

            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(path, output.ToString());
        }

        #endregion

        #region Random numbers and logging

        /// <summary>
        /// The next number of the battle's seeded sequence; it may be negative.
        /// </summary>
        public int GetNextRandomNumber()
        {
            rngPullLastValue = random.Next(int.MinValue + 1, int.MaxValue);
            rngPullCount++;
            return rngPullLastValue;
        }

        public bool UseCombatLogString()
        {
            return useCombatLogging;
        }

        public void AddToCombatLog(string text)
        {
            if (useCombatLogging)
            {
                combatLog.AppendLine(text);
            }
        }

        public void LogCombatants()
        {
            if (!useCombatLogging)
            {
                return;
            }

            foreach (CombatCardState ccs in combatants)
            {
                AddToCombatLog(ccs.GetNameForLog() + (IsOnField(ccs) ? "" : " (tag)") + "\n" + ccs.GetStatsStringForLog());
            }
        }

        /// <summary>
        /// Milliseconds since the Unix epoch, on the server clock when there is one.
        /// </summary>
        private long GetTimeStamp()
        {
            DateTime now = (timeService != null && timeService.s != null) ? timeService.s.time : DateTime.UtcNow;
            return (long)(now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        #endregion

        #region Reports from the combatants

        public void CombatCardTookDamage(CombatCardState ccs, int damage, bool canTriggerReaction)
        {
            totalDamage += damage;

            if (canTriggerReaction)
            {
                foreach (CombatCardState ally in combatants)
                {
                    if (ally != ccs && ally.cardOwner == ccs.cardOwner && IsOnField(ally))
                    {
                        ally.AnAllyTookDamage(ccs);
                    }
                }
            }

            if (!ccs.IsAlive())
            {
                if (combatResultsLogInfo != null)
                {
                    combatResultsLogInfo.LogCombatantStateChanged(ccs, GetTimeStamp());
                }
                if (OnCharacterDied != null)
                {
                    OnCharacterDied(ccs);
                }
            }
        }

        public void CombatCardWasHealed(CombatCardState ccs, int healing)
        {
            if (healing > 0)
            {
                totalHealed += healing;
            }

            if (ccs.IsResurrecting() && combatResultsLogInfo != null)
            {
                combatResultsLogInfo.LogCombatantStateChanged(ccs, GetTimeStamp());
            }
        }

        public void CombatCardUsedBasicSkill(CombatCardState user, CombatCardState target)
        {
            foreach (CombatCardState ally in combatants)
            {
                if (ally != user && ally.cardOwner == user.cardOwner && IsOnField(ally))
                {
                    ally.AnAllyUsedBasicSkill(user, target);
                }
            }
        }

        public void CombatCardUsedSpecialSkill(CombatCardState user, CombatCardState target)
        {
            foreach (CombatCardState ally in combatants)
            {
                if (ally != user && ally.cardOwner == user.cardOwner && IsOnField(ally))
                {
                    ally.AnAllyUsedSpecialSkill(user, target);
                }
            }
        }

        #endregion

        #region Party and health questions

        public int CountAlliesWithTagsOrFlags(CombatCardState ccs, List<string> tags, List<SkillActionResult.SkillActionResultFlag> flags)
        {
            return CountWithTagsOrFlags(ccs.cardOwner, tags, flags);
        }

        public int CountOtherTeamWithTagsOrFlags(CombatCardState ccs, List<string> tags, List<SkillActionResult.SkillActionResultFlag> flags)
        {
            return CountWithTagsOrFlags(OtherTeam(ccs.cardOwner), tags, flags);
        }

        /// <summary>
        /// Living combatants of that side on the field having any of the tags or any of the
        /// flags as an ongoing effect; with neither tags nor flags, all of them.
        /// </summary>
        private int CountWithTagsOrFlags(CombatCardState.CardOwnerTypes owner, List<string> tags, List<SkillActionResult.SkillActionResultFlag> flags)
        {
            bool hasTags = tags != null && tags.Count > 0;
            bool hasFlags = flags != null && flags.Count > 0;

            int count = 0;
            foreach (CombatCardState ccs in GetPartyOnField(owner))
            {
                if ((!hasTags && !hasFlags) ||
                    (hasTags && ccs.cardDefinitionInfo.DoesCardHaveAnyTags(tags)) ||
                    (hasFlags && ccs.HasAnyOfTheseOngoingEffects(flags)))
                {
                    count++;
                }
            }
            return count;
        }

        public bool CombatCardHasLowHealth(CombatCardState ccs)
        {
            return ccs.GetHealthPct() <= cardRulesService.GetLowHealthMaxPct();
        }

        public bool CombatCardHasHighHealth(CombatCardState ccs)
        {
            return ccs.GetHealthPct() >= cardRulesService.GetHighHealthMinPct();
        }

        public bool CombatCardHasInjuredTeamAlly(CombatCardState ccs)
        {
            foreach (CombatCardState ally in GetPartyOnField(ccs.cardOwner))
            {
                if (ally != ccs && CombatCardHasLowHealth(ally))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CombatCardHasTauntingTeamAlly(CombatCardState ccs)
        {
            foreach (CombatCardState ally in GetPartyOnField(ccs.cardOwner))
            {
                if (ally != ccs && ally.HasOngoingTauntEffect())
                {
                    return true;
                }
            }
            return false;
        }

        public bool CombatCardHasAllHighHealthParty(CombatCardState ccs)
        {
            foreach (CombatCardState member in GetPartyOnField(ccs.cardOwner))
            {
                if (!CombatCardHasHighHealth(member))
                {
                    return false;
                }
            }
            return true;
        }

        public bool CombatCardHasAllHighHealthAllies(CombatCardState ccs)
        {
            foreach (CombatCardState ally in GetPartyOnField(ccs.cardOwner))
            {
                if (ally != ccs && !CombatCardHasHighHealth(ally))
                {
                    return false;
                }
            }
            return true;
        }

        public bool CombatCardPartySizeIsSmall(CombatCardState ccs)
        {
            return GetPartyOnField(ccs.cardOwner).Count <= cardRulesService.GetSmallPartyMaxSize();
        }

        public bool CombatCardPartySizeIsMinimum(CombatCardState ccs)
        {
            return GetPartyOnField(ccs.cardOwner).Count <= cardRulesService.GetMinPartySize();
        }

        public bool CombatCardPartySizeIsLarge(CombatCardState ccs)
        {
            return GetPartyOnField(ccs.cardOwner).Count >= cardRulesService.GetLargePartyMinSize();
        }

        public bool CombatCardEnemyPartySizeIsSmall(CombatCardState ccs)
        {
            return GetPartyOnField(OtherTeam(ccs.cardOwner)).Count <= cardRulesService.GetSmallPartyMaxSize();
        }

        public bool CombatCardEnemyPartySizeIsMinimum(CombatCardState ccs)
        {
            return GetPartyOnField(OtherTeam(ccs.cardOwner)).Count <= cardRulesService.GetMinPartySize();
        }

        public bool CombatCardEnemyPartySizeIsLarge(CombatCardState ccs)
        {
            return GetPartyOnField(OtherTeam(ccs.cardOwner)).Count >= cardRulesService.GetLargePartyMinSize();
        }

        #endregion

        #region Helpers

        private bool IsOnField(CombatCardState ccs)
        {
            return GetTaggedCombatant(ccs.cardOwner) != ccs;
        }

        private bool IsAnyoneAliveOnField(CombatCardState.CardOwnerTypes owner)
        {
            return GetPartyOnField(owner).Count > 0;
        }

        private bool HasReachedTurnLimit()
        {
            if (maxTurnsPerCombatant <= 0)
            {
                return false;
            }

            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.turnsTaken >= maxTurnsPerCombatant)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The side's living combatants on the field.
        /// </summary>
        private List<CombatCardState> GetPartyOnField(CombatCardState.CardOwnerTypes owner)
        {
            List<CombatCardState> party = new List<CombatCardState>();
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.cardOwner == owner && IsOnField(ccs) && ccs.IsAlive())
                {
                    party.Add(ccs);
                }
            }
            return party;
        }

        private int CountCombatants(CombatCardState.CardOwnerTypes owner)
        {
            int count = 0;
            foreach (CombatCardState ccs in combatants)
            {
                if (ccs.cardOwner == owner)
                {
                    count++;
                }
            }
            return count;
        }

        private static CombatCardState.CardOwnerTypes OtherTeam(CombatCardState.CardOwnerTypes owner)
        {
            return owner == CombatCardState.CardOwnerTypes.Player ? CombatCardState.CardOwnerTypes.Enemy : CombatCardState.CardOwnerTypes.Player;
        }

        #endregion
    }
}
