/*
 * Runs the battle stage while a fight is in progress, advancing the combat manager's per-combatant
 * state machine one step per frame and turning its events into animations and popups on the
 * character views. OnEnterState stores the view and shared battle data and subscribes six combat
 * manager events, and OnExitState removes them. In between, each OnUpdateState call either moves
 * to the end-wave state once the battle is over, or, when every living character view is idle,
 * runs the handler for the current ActiveCombatantStates value and checks the PvP clock. Skill
 * action results arrive by event and are queued. ProcessSkillAction later drains the queue, either
 * starting an owner animation whose callback shows the effects or showing them directly. A small
 * timer and two flags coordinate this draining across frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.extensions;
using jalvabex.prirovex.monocle.popcorn;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// As a MonoBehaviour it can run the coroutine that paces delayed popups, and OnHide stops that
    /// coroutine.
    /// </summary>
    public class InCombatBattleState : MonoBehaviour, IBattleStageState
    {
        /// <summary>
        /// Assigned only in OnEnterState, and almost every member reads it, so nothing else may run
        /// before OnEnterState.
        /// </summary>
        BattleStageView view;
        BattleStageViewStateData battleStateData;
        /// <summary>
        /// FIFO of results delivered by OnSkillActionResultResolved. Runs of consecutive entries
        /// that share a skillActionSource are dequeued and shown together as one batch by
        /// ShowEffectForTopQueuedSkillActionResult.
        /// </summary>
        Queue<SkillActionResult> resolvedSkillActionResultsQueue = new Queue<SkillActionResult>();

        /// <summary>
        /// Seconds to wait before the next queue entry is handled. It is set to 1 after ongoing
        /// effects, 0.1 after each shown batch, and 0 after an animation that already fired its
        /// event. ProcessSkillAction and PrepareForSelectSkillAndTarget count it down and wait
        /// until it reaches 0 or below.
        /// </summary>
        float resolvedSkillActionResultsQueueTimer = 0;

        /// <summary>
        /// Cleared when an animation is started and set by OnSkillActionEvent. If the animating
        /// character goes idle while this is still false, ProcessSkillAction fires the event
        /// itself, so the queued results are still shown.
        /// </summary>
        bool skillActionEventTriggered = false;

        /// <summary>
        /// Set once ResolveSkillActionQueue has handled an entry. While it is true and a character
        /// is animating, ProcessSkillAction waits for that character instead of pulling more
        /// entries. It is cleared in UseSkill and when a new skill resolution starts.
        /// </summary>
        bool hasStartedSkillAnimation = false;

        /// <summary>
        /// Each += adds another invocation, so every call here must be matched by one OnExitState
        /// call before the next entry, or handlers would run twice. The method always returns true.
        /// </summary>
        public bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
        {
            Debug.LogFormat("[{0}] Successfully entered {1}.", view.GetType().Name, this.GetType().Name);

            this.view = view;
            this.battleStateData = battleStateData;

            view.combatManager.OnStartNewSkillResolution += OnNewSkillResolutionBegun;
            view.combatManager.OnSkillActionResultResolved += OnSkillActionResultResolved;
            view.combatManager.OnCharacterMissedTurnDueToStun += OnCharacterMissedTurnDueToStun;
            view.combatManager.OnCharacterTagged += OnCharacterTagged;
            view.combatManager.OnCharacterDied += OnCharacterDied;
            view.combatManager.OnIterateTime += OnIterateTime;

            // Both tag buttons are refreshed on entry to show each side's current tagged
            // combatant.
            view.tagButtonOrg
                .SetTagButtonCharacter(view.assetsMgtService,
                    view.combatManager.GetTaggedCombatant(CombatCardState.CardOwnerTypes.Player));

            view.opponentTagButtonOrg
                .SetTagButtonCharacter(view.assetsMgtService,
                    view.combatManager.GetTaggedCombatant(CombatCardState.CardOwnerTypes.Enemy));

            // Brings every health bar in line with the model before the first combat step runs.
            BattleStageViewUtility.SyncAllHealthBars(battleStateData);

            view.debugRoundInfo.text = "InCombatBattleState";

            return true;
        }

        /// <summary>
        /// Input stays enabled for the whole state; whether the player can act is decided by the
        /// action panel shown in PrepareForSelectSkillAndTarget.
        /// </summary>
        public bool AllowUserInput()
        {
            return true;
        }

        /// <summary>
        /// Called once per frame. The debug label is rebuilt on every frame and then suffixed with
        /// the branch that was taken.
        /// </summary>
        public void OnUpdateState()
        {
            // Autoplay time accumulates only on frames where autoplay is on.
            if (battleStateData.autoplayCombat)
            {
                float deltaTime = Time.deltaTime;

                battleStateData.totalAutoplayTime += deltaTime;
            }

            // Debug Text
            CombatManager.ActiveCombatantStates activeCombatantStates = view.combatManager.GetActiveCombatantState();
            view.debugRoundInfo.text = activeCombatantStates.ToString();

            if (view.combatManager.IsBattleFinished())
            {
                view.debugRoundInfo.text += " (Finished)";
            }

            // A finished battle still keeps stepping while in ProcessSkillAction, so queued
            // results and their animations play out before the switch to the end-wave state.
            if (view.combatManager.IsBattleFinished() &&
                view.combatManager.GetActiveCombatantState() != CombatManager.ActiveCombatantStates.ProcessSkillAction)
            {
                view.ChangeBattleState(view.endWaveBattleState);
            }
            else if (
                AreAllAnimationsFinished())
            {
                view.debugRoundInfo.text += " UpdateCombat";
                UpdateCombat();

                // The PvP clock is checked only on frames where combat advanced, and it can switch
                // to the lose state.
                CheckForPVPTimeOut();
            }
            else
            {
                view.debugRoundInfo.text += "Waiting for AreAllAnimationsFinished";
            }
        }

        /// <summary>
        /// Removes the same six handlers added in OnEnterState, so a later OnEnterState starts from
        /// a clean subscription.
        /// </summary>
        public bool OnExitState()
        {
            view.combatManager.OnStartNewSkillResolution -= OnNewSkillResolutionBegun;
            view.combatManager.OnSkillActionResultResolved -= OnSkillActionResultResolved;

            view.combatManager.OnCharacterMissedTurnDueToStun -= OnCharacterMissedTurnDueToStun;
            view.combatManager.OnCharacterTagged -= OnCharacterTagged;
            view.combatManager.OnIterateTime -= OnIterateTime;
            view.combatManager.OnCharacterDied -= OnCharacterDied;

            Debug.LogFormat("[{0}] Successfully exited {1}.", view.GetType().Name, this.GetType().Name);

            return true;
        }

        /// <summary>
        /// Stopping coroutines cancels any popups still waiting inside DoMultipleAnimationEvents.
        /// </summary>
        public void OnHide()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Shows the localized skill name as a popup over the skill owner's view. The owner must
        /// have an entry in modelToViewCardStateDict, otherwise the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void OnNewSkillResolutionBegun(Skill skill)
        {
            Debug.Log("OnNewSkillResolutionBegun: " + skill.skillId);

            if (skill != null)
            {
                BattleStageCharacterOrg character = battleStateData.modelToViewCardStateDict[skill.GetOwner()];
                character.Popcorn(
                    LocalizationManager.GetInstance().GetString(skill.GetSkillDefinitionInfo().
                        GetLocKeyForSkillName()), PopcornDisplay.None);
            }
        }

        /// <summary>
        /// Redraws the bars of a combatant each time the manager advances time; combatants without
        /// a view container are skipped.
        /// </summary>
        public void OnIterateTime(CombatCardState ccs)
        {
            BattleStageCharacterOrg boc = battleStateData.GetCharacterContainer(ccs);
            if (boc != null)
                boc.UpdateBars();
        }

        /// <summary>
        /// Same refresh as OnIterateTime. It is called when a combatant becomes active, so its bars
        /// are current before its turn.
        /// </summary>
        public void SyncHealthMeter(CombatCardState ccs)
        {
            BattleStageCharacterOrg boc = battleStateData.GetCharacterContainer(ccs);
            if (boc != null)
                boc.UpdateBars();
        }

        /// <summary>
        /// UpdateBars redraws every bar of the result's target, not only health; a target with no
        /// container is skipped.
        /// </summary>
        public void OnUpdateHealthMeter(SkillActionResult result)
        {
            CombatCardState target = result.target;

            BattleStageCharacterOrg boc = battleStateData.GetCharacterContainer(target);
            if (boc != null)
            {
                boc.UpdateBars();
            }
        }

        /// <summary>
        /// Uses the same UpdateBars call as OnUpdateHealthMeter, so turn and health bars are
        /// redrawn together.
        /// </summary>
        public void OnUpdateTurnMeter(SkillActionResult result)
        {
            CombatCardState target = result.target;

            BattleStageCharacterOrg boc = battleStateData.GetCharacterContainer(target);
            if (boc != null)
            {
                boc.UpdateBars();
            }
        }

        // Called by CombatManager.OnSkillActionResultResolved
        public void OnSkillActionResultResolved(SkillActionResult eventToResolve)
        {
            // Only queues the result; nothing is shown until ProcessOngoingEffects or
            // ProcessSkillAction drains the queue.
            resolvedSkillActionResultsQueue.Enqueue(eventToResolve);

            if (eventToResolve.actor != null && eventToResolve.skillActionSource != null)
                Debug.Log("OnSkillActionResultResolved: " + eventToResolve.actor.name + " " +
                          eventToResolve.skillActionSource.name);
        }

        /// <summary>
        /// Burns out the stage piece at the dead character's stageIndex on its own side, passing
        /// 1.5. An index outside that side's list is skipped without error.
        /// </summary>
        public void OnCharacterDied(CombatCardState ccs)
        {
            if (ccs != null)
            {
                switch (ccs.cardOwner)
                {
                    case CombatCardState.CardOwnerTypes.Enemy:
                        if ((ccs.stageIndex >= 0) &&
                            ccs.stageIndex < battleStateData.enemyStagePieces.Count)
                        {
                            battleStateData.enemyStagePieces[ccs.stageIndex].BurnOut(1.5f);
                        }

                        break;
                    case CombatCardState.CardOwnerTypes.Player:
                        if ((ccs.stageIndex >= 0) &&
                            ccs.stageIndex < battleStateData.playerStagePieces.Count)
                        {
                            battleStateData.playerStagePieces[ccs.stageIndex].BurnOut(1.5f);
                        }

                        break;
                }

                // deadEnemies is a running count across the battle. Analytics are sent only during
                // the mandatory FTUE flow. For example, the third kill at step 4 of a sequence
                // named Intro records the step "Intro_4_EnemyKilled3". Both the success and
                // failure callbacks are empty.
                if (ccs.cardOwner == CombatCardState.CardOwnerTypes.Enemy)
                {
                    battleStateData.deadEnemies = battleStateData.deadEnemies + 1;
                    if (view.ftueManagerService.IsInMandatoryFlowPhase())
                    {
                        ServerManager serverManager = view.serverService.GetServerManager();
                        serverManager.RecordAnalytics("tutorialProgress", view.timeService.s.time,
                            new List<object>()
                            {
                                "tutorialPhase", view.ftueManagerService.GetCurrentFtuePhase().id, "tutorialVariant",
                                view.ftueManagerService.GetFtueVariant(), "tutorialStep",
                                String.Format("{0}_{1}_EnemyKilled{2}",
                                    view.ftueManagerService.GetCurrentFtueSequence().name,
                                    view.ftueManagerService.GetCurrentFtueSequenceStepIndex(),
                                    battleStateData.deadEnemies)
                            },
                            () =>
                            {
                            },
                            (a, b) =>
                            {
                            });
                    }
                }
            }
        }

        /// <summary>
        /// The swap of character views is delegated to the view; a null state is ignored.
        /// </summary>
        public void OnCharacterTagged(CombatCardState ccs)
        {
            if (ccs != null)
            {
                view.SwapCharacterWithTagCharacter(ccs);
            }
        }

        /// <summary>
        /// Shows a localized stunned popup over the combatant; like OnNewSkillResolutionBegun, it
        /// requires a view entry for the combatant.
        /// </summary>
        public void OnCharacterMissedTurnDueToStun(CombatCardState ccs)
        {
            if (ccs != null)
            {
                BattleStageCharacterOrg character = battleStateData.modelToViewCardStateDict[ccs];
                character.Popcorn(LocalizationManager.GetInstance().GetString("kLang_Battle.Stunned"),
                    PopcornDisplay.None);
            }
        }

        /// <summary>
        /// combatTimer falls by the frame time until it drops below 0, then resets to
        /// combatTimeInterval. For example, an interval of 0.5 at 0.016 s per frame picks about
        /// every 32 frames. If no combatant is ready, time is advanced and the state stays
        /// NoActiveCombatant for another countdown; otherwise bars are synced and the state
        /// advances.
        /// </summary>
        void UpdateCombatNoActiveCombatant()
        {
            battleStateData.combatTimer -= Time.deltaTime;
            if (battleStateData.combatTimer < 0)
            {
                battleStateData.combatTimer = view.combatTimeInterval;
                battleStateData.activeCombatant = view.combatManager.PickActiveCombatant();

                if (battleStateData.activeCombatant == null)
                {
                    view.combatManager.IterateTime();
                }
                else
                {
                    SyncHealthMeter(battleStateData.activeCombatant);
                    view.combatManager.NextActiveCombatantState();
                }
            }
        }

        /// <summary>
        /// Processing ongoing effects can raise result events that fill the queue. All queued
        /// batches are shown at once, and the timer is set to 1 so the next phase waits about a
        /// second. A false return takes the manager's separate stun transition instead of the
        /// normal one.
        /// </summary>
        void UpdateCombatProcessOngoingEffects()
        {
            bool isActiveCombatant = view.combatManager.ProcessOngoingEffectForActiveCombatant();

            // Every ShowEffectForTopQueuedSkillActionResult call dequeues at least one entry, so
            // this loop always ends.
            while (resolvedSkillActionResultsQueue.Count > 0)
            {
                ShowEffectForTopQueuedSkillActionResult();
                resolvedSkillActionResultsQueueTimer = 1f;
            }

            if (isActiveCombatant)
            {
                view.combatManager.NextActiveCombatantState();
            }
            else
            {
                view.combatManager.NextActiveCombatantStateForStun();
            }
        }

        /// <summary>
        /// Waits until every view is idle, minAnimationTimer has run out and the queue timer has
        /// run out. For a player it opens the action panel (manual play only), selects the
        /// character and a target, and clears any previous skill. For an enemy it closes the panel.
        /// The state advances in both cases.
        /// </summary>
        void UpdateCombatPrepareForSelectSkillAndTarget()
        {
            //check battleStateData.activeCombatant wasn't null
            if (battleStateData.activeCombatant == null)
            {
                // With no active combatant there is nothing to prepare, so the step is skipped.
                view.combatManager.NextActiveCombatantState();
                return;
            }

            // Both timers count down only while this step waits, and they may go below zero.
            view.minAnimationTimer -= Time.deltaTime;
            resolvedSkillActionResultsQueueTimer -= Time.deltaTime;

            if (AreAllAnimationsFinished() &&
                view.minAnimationTimer <= 0 &&
                resolvedSkillActionResultsQueueTimer <= 0)
            {
                if (battleStateData.activeCombatant.cardOwner == CombatCardState.CardOwnerTypes.Player)
                {
                    if (!battleStateData.autoplayCombat)
                    {
                        view.playerActionsPanel.Show(battleStateData.activeCombatant, view.assetsMgtService);
                    }

                    if (battleStateData.modelToViewCardStateDict.ContainsKey(battleStateData.activeCombatant))
                    {
                        BattleStageCharacterOrg boc =
                            battleStateData.modelToViewCardStateDict[battleStateData.activeCombatant];
                        BattleStageViewUtility.SelectCharacter(battleStateData, boc);
                        if (BattleStageViewUtility.SelectAnyValidTarget(view))
                        {
                            // Clearing the skill makes WaitForSelectSkillAndTarget hold in manual
                            // play until a skill is set again.
                            battleStateData.manuallySelectedSkill = null;
                            view.ftueManagerService.SendTriggerForFtue(
                                FtueSequenceData.TriggerNames.CombatWaitingForPlayerInput);
                        }
                        else
                        {
                            Debug.LogWarning("view.SelectAnyValidTarget failed");
                        }
                    }
                }
                else
                {
                    // This is an enemy, so hide the player action panel if it's open.
                    if (view.playerActionsPanel.IsActive())
                    {
                        view.playerActionsPanel.Hide();
                    }
                }

                view.combatManager.NextActiveCombatantState();
            }
        }

        /// <summary>
        /// In manual play a closed panel ends the wait at once. A player turn in manual play waits
        /// until manuallySelectedSkill is set, then hides the panel. Autoplay and enemy turns
        /// advance immediately.
        /// </summary>
        void UpdateCombatWaitForSelectSkillAndTarget()
        {
            if (!battleStateData.autoplayCombat && !view.playerActionsPanel.IsActive())
            {
                view.combatManager.NextActiveCombatantState();
                return;
            }


            if (battleStateData.activeCombatant == null)
            {
                Debug.LogWarning("activeCombatant was null in UpdateCombatWaitForSelectSkillAndTarget");
                view.combatManager.NextActiveCombatantState();
                return;
            }

            if (battleStateData.activeCombatant.cardOwner == CombatCardState.CardOwnerTypes.Player)
            {
                // Give the player a chance to respond in manual combat
                if (battleStateData.autoplayCombat)
                {
                    view.combatManager.NextActiveCombatantState();
                }
                else
                {
                    if (battleStateData.manuallySelectedSkill != null)
                    {
                        view.playerActionsPanel.Hide();
                        view.combatManager.NextActiveCombatantState();
                    }
                }
            }
            else
            {
                view.playerActionsPanel.Hide();

                view.combatManager.NextActiveCombatantState();
            }
        }

        void UpdateCombatUseSkill()
        {
            // Reset so that ProcessSkillAction starts by pulling from the queue rather than
            // waiting on an earlier animation.
            hasStartedSkillAnimation = false;
            if (battleStateData.activeCombatant == null)
            {
                Debug.LogWarning("activeCombatant was null in UpdateCombatUseSkill");
                view.combatManager.NextActiveCombatantState();
                return;
            }
            // While a tag skill is pending, the step returns without advancing, so the state stays
            // UseSkill on later frames.
            if (view.tagSelectedSkill != null)
            {
                return;
            }

            // In manual play with no selected skill, neither inner branch runs and the state does
            // not advance, so this step repeats on the next frame.
            if (battleStateData.activeCombatant.cardOwner == CombatCardState.CardOwnerTypes.Player)
            {
                // If we're in non-interactive mode and we can see that we should tag, then tag.
                if (battleStateData.autoplayCombat)
                {
                    if (ShouldActiveCombatantTag())
                    {
                        // A tag replaces the turn: the characters are swapped and the state
                        // advances without using a skill.
                        view.SwapActiveCharacterWithTagCharacter(CombatCardState.CardOwnerTypes.Player);

                        view.combatManager.NextActiveCombatantState(); // Don't take a turn when tagging

                        return;
                    }

                    // In non-interactive mode, if the player hasn't manually picked a skill, needed to avoid errors in useSkill, then set one so we can move on without issue.
                    if (battleStateData.manuallySelectedSkill == null)
                    {
                        battleStateData.manuallySelectedSkill = battleStateData.activeCombatant.GetRandomManualSkill();
                    }
                }

                // If we have a manually selected skill, then continue and use that skill.
                if (battleStateData.manuallySelectedSkill != null)
                {
                    // A skill without a target cannot be used, so the turn is skipped with a
                    // warning.
                    if (battleStateData.selectedTargetCharacter == null)
                    {
                        Debug.LogWarning("selectedTargetCharacter was null in CombatManager.ActiveCombatantStates.UseSkill");
                        view.combatManager.NextActiveCombatantState();
                        return;
                    }

                    view.combatManager.ActiveCombatantUseSkill(battleStateData.manuallySelectedSkill,
                        battleStateData.selectedTargetCharacter.GetCombatCardState(), false);
                    view.combatManager.NextActiveCombatantState();
                }
            }
            else
            {
                // Enemy turns always use a random skill chosen by the combat manager.
                view.combatManager.ActiveCombatantUseRandomSkill(false);
                view.combatManager.NextActiveCombatantState();
            }
        }

        /// <summary>
        /// Has two phases. While an animation started from the queue is running, it waits for the
        /// character to go idle and for minAnimationTimer to run out, then makes sure the results
        /// were shown and releases the character. Otherwise it waits out the queue timer, then
        /// handles the next queued entry, then starts the next waiting skill resolution, and
        /// advances only when all three are exhausted.
        /// </summary>
        void UpdateCombatProcessSkillAction()
        {
            if (battleStateData.animatingCharacter != null && hasStartedSkillAnimation)
            {
                view.minAnimationTimer -= Time.deltaTime;
                if (battleStateData.animatingCharacter.IsIdle() && view.minAnimationTimer <= 0)
                {
                    // Handles animations that finish without calling back, such as the Environment
                    // type, so their results are still shown.
                    if (!skillActionEventTriggered)
                    {
                        OnSkillActionEvent();
                    }
                    else
                    {
                        // The callback already showed the batch, so the 0.1 delay is dropped and
                        // the next entry can be handled at once.
                        resolvedSkillActionResultsQueueTimer = 0; // Proceed to the next skill resolution.
                    }

                    battleStateData.animatingCharacter = null;
                    battleStateData.activeCombatant = null;
                }
            }
            else
            {
                // When an entry showed its effects without an animation, animatingCharacter stays
                // null, so the next frames come here and keep draining the queue.
                if (AreAllAnimationsFinished() || view.combatManager.IsBattleFinished())
                {
                    if (resolvedSkillActionResultsQueueTimer > 0)
                    {
                        resolvedSkillActionResultsQueueTimer -= Time.deltaTime;
                    }
                    else if (resolvedSkillActionResultsQueue.Count > 0)
                    {
                        ResolveSkillActionQueue();
                    }
                    else
                    {
                        if (view.combatManager.HasSkillsWaitingToBeResolved())
                        {
                            battleStateData.activeCombatant = view.combatManager.StartNewSkillResolution();
                            // A new resolution starts without an animation, so the next entry is
                            // pulled from the queue rather than awaited.
                            hasStartedSkillAnimation = false;
                        }
                        else
                        {
                            view.combatManager.NextActiveCombatantState();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expired effects are cleared before icons are redrawn, so the icons show only the effects
        /// that remain.
        /// </summary>
        void UpdateCombatDecrementOngoingEffectsDuration()
        {
            view.combatManager.ClearExpiredOngoingEffectsForActiveCombatant();
            BattleStageViewUtility.UpdateAllStatusIcons(battleStateData);

            view.combatManager.NextActiveCombatantState();
        }

        void UpdateCombatEndActiveCombatantTurn()
        {
            view.combatManager.NextActiveCombatantState();
        }

        /// <summary>
        /// Dispatches on the manager's current per-combatant state; any state not listed does
        /// nothing this frame.
        /// </summary>
        void UpdateCombat()
        {
            switch (view.combatManager.GetActiveCombatantState())
            {
                case CombatManager.ActiveCombatantStates.NoActiveCombatant:
                    UpdateCombatNoActiveCombatant();
                    break;
                case CombatManager.ActiveCombatantStates.ProcessOngoingEffects:
                    UpdateCombatProcessOngoingEffects();
                    break;
                case CombatManager.ActiveCombatantStates.PrepareForSelectSkillAndTarget:
                    UpdateCombatPrepareForSelectSkillAndTarget();
                    break;
                case CombatManager.ActiveCombatantStates.WaitForSelectSkillAndTarget:
                    UpdateCombatWaitForSelectSkillAndTarget();
                    break;
                case CombatManager.ActiveCombatantStates.UseSkill:
                    UpdateCombatUseSkill();
                    break;
                case CombatManager.ActiveCombatantStates.ProcessSkillAction:
                    UpdateCombatProcessSkillAction();
                    break;
                case CombatManager.ActiveCombatantStates.DecrementOngoingEffectsDuration:
                    UpdateCombatDecrementOngoingEffectsDuration();
                    break;
                case CombatManager.ActiveCombatantStates.EndActiveCombatantTurn:
                    UpdateCombatEndActiveCombatantTurn();
                    break;
            }
        }

        /// <summary>
        /// The queue must be non-empty, because Peek throws InvalidOperationException on an empty
        /// queue; ProcessSkillAction calls this only when Count &gt; 0. A null entry is dropped. An
        /// entry with no source is shown directly so the queue keeps moving. An entry whose target
        /// is dead and has no resurrection is dropped silently. The rest either show effects
        /// directly or start an animation, and they stay queued until that animation's event shows
        /// them.
        /// </summary>
        public void ResolveSkillActionQueue()
        {
            SkillActionResult nextSkillAction = resolvedSkillActionResultsQueue.Peek();

            if (nextSkillAction == null)
            {
                Debug.LogError("nextSkillAction was null");
                resolvedSkillActionResultsQueue.Dequeue();
            }
            else if (nextSkillAction.skillActionSource == null)
            {
                if (nextSkillAction.actor != null && nextSkillAction.skillSource != null)
                {
                    Debug.LogError("nextSkillAction:" + nextSkillAction.actor.GetNameForLog() +
                                   " has null nextSkillAction.skillActionSource from" +
                                   nextSkillAction.skillSource.skillName);
                }
                else
                {
                    Debug.LogError("nextSkillAction: has null nextSkillAction.skillActionSource");
                }

                ShowEffectForTopQueuedSkillActionResult(); // Prevent queue from stalling.
            }
            else
            {
                // Hotfix MON-2510: If this is a dead character and they don't have resurrection remaining, then don't try to show effects.
                if (nextSkillAction.target != null &&
                    battleStateData.modelToViewCardStateDict.ContainsKey(nextSkillAction.target))
                {
                    BattleStageCharacterOrg boc = battleStateData.modelToViewCardStateDict[nextSkillAction.target];
                    // A resurrectHealAmount of zero or less means this result cannot bring the
                    // target back, so it is dropped without effects.
                    if (boc.IsDead() && nextSkillAction.resurrectHealAmount <= 0)
                    {
                        resolvedSkillActionResultsQueue.Dequeue();
                        return; // Proceed to the next skill resolution.
                    }
                }

                List<CombatCardState> targets = nextSkillAction.skillActionSource.GetValidTargets();

                // An entry with no valid targets or with NoAnimation gets no owner animation, and
                // its effects are shown at once.
                if (targets == null || targets.Count == 0 ||
                    nextSkillAction.skillActionSource.skillActionAnimation ==
                    SkillAction.AnimationTypes.NoAnimation)
                {
                    ShowEffectForTopQueuedSkillActionResult();
                }
                else
                {
                    TriggerSkillAnimationForCombatCard(nextSkillAction.skillActionSource);
                }
            }

            // Set in every branch. If an animation was started, the next frame waits for it;
            // otherwise animatingCharacter is null and the queue branch runs again.
            hasStartedSkillAnimation = true;
        }

        /// <summary>
        /// Only living characters are checked, so dead bodies never hold up combat. An empty
        /// dictionary counts as finished.
        /// </summary>
        public bool AreAllAnimationsFinished()
        {
            foreach (KeyValuePair<CombatCardState, BattleStageCharacterOrg> kv in
                battleStateData.modelToViewCardStateDict)
            {
                if (kv.Key.IsAlive() && !kv.Value.IsIdle())
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Applies only when a PvP opponent id is set. The time left is the smaller of maxDuration
        /// minus elapsed time, and time to expiry plus 70% of the grace period, truncated to whole
        /// seconds. For example, with 2 minutes elapsed of a 5-minute limit, 90 s to expiry and a
        /// 60 s grace, the figures are 180 s and 90 + 42 = 132 s, so the label shows "2 m 12 s".
        /// </summary>
        public void CheckForPVPTimeOut()
        {
            if (battleStateData.pvpOpponentID != null && battleStateData.pvpOpponentID != "")
            {
                TimeSpan ts = view.timeService.s.time - battleStateData.pvpCombatStartTime;
                TimeSpan remainingTimeByTimeout = battleStateData.pvpCombatMaxDuration - ts;
                TimeSpan remainingTimeByExpiry = battleStateData.pvpCombatExpiredTime - view.timeService.s.time;

                TimeSpan grace =
                    new TimeSpan(0, 0, (int) (view.pvpRulesService.GetBattleExpiryGracePeriodSeconds() * 0.7f));
                remainingTimeByExpiry += grace;

                // Use the shortest time of the two options. We want to know when the battle that is about to occur will end, for better or worse.
                if (remainingTimeByExpiry < remainingTimeByTimeout)
                {
                    remainingTimeByTimeout = remainingTimeByExpiry;
                }

                // The label uses the Minutes and Seconds components of the span. Reaching zero or
                // less flags the timeout and switches to the lose state.
                if (remainingTimeByTimeout.TotalSeconds > 0)
                {
                    view.waveLabel.text =
                        string.Format("{0:D1} m {1:D1} s", remainingTimeByTimeout.Minutes,
                            remainingTimeByTimeout.Seconds);
                }
                else
                {
                    battleStateData.ranOutOfPvPTime = true;
                    view.ChangeBattleState(view.endBattleLoseState);
                }
            }
        }

        /// <summary>
        /// Asks the manager whether tagging is wise only when tagging is allowed; otherwise the
        /// answer is false.
        /// </summary>
        public bool ShouldActiveCombatantTag()
        {
            if (view.combatManager.CanActiveCombatantTag())
            {
                return view.combatManager.ShouldActiveCombatantTag();
            }

            return false;
        }

        /// <summary>
        /// Passed to owner animations as their callback. The flag stops ProcessSkillAction from
        /// showing the same batch a second time when the character goes idle.
        /// </summary>
        public void OnSkillActionEvent()
        {
            skillActionEventTriggered = true;
            ShowEffectForTopQueuedSkillActionResult();
            BattleStageViewUtility.UpdateAllStatusIcons(battleStateData);
        }

        /// <summary>
        /// Dequeues the first entry and each following entry with the same skillActionSource, then
        /// shows them all. For example, a queue of A, A, B shows both A results and leaves B. When
        /// the first entry's source is null, skillAction stays null, so the next entry is also
        /// taken whatever its source.
        /// </summary>
        public void ShowEffectForTopQueuedSkillActionResult()
        {
            if (resolvedSkillActionResultsQueue.Count > 0)
            {
                SkillAction skillAction = null;

                SkillActionResult nextActionToResolve = resolvedSkillActionResultsQueue.Peek();
                while ((skillAction == null || nextActionToResolve.skillActionSource == skillAction) &&
                       resolvedSkillActionResultsQueue.Count > 0)
                {
                    SkillActionResult currentAction = resolvedSkillActionResultsQueue.Dequeue();
                    skillAction = currentAction.skillActionSource;
                    ShowEffectsForActionResult(currentAction);
                    if (resolvedSkillActionResultsQueue.Count > 0)
                    {
                        nextActionToResolve = resolvedSkillActionResultsQueue.Peek();
                    }
                }

                // Sets a short gap before ProcessSkillAction may take the next batch.
                resolvedSkillActionResultsQueueTimer = .1f;
                BattleStageViewUtility.UpdateAllStatusIcons(battleStateData);
            }
        }

        /// <summary>
        /// Impact and death animations and damage numbers play at once. Other steps are collected
        /// and played by DoMultipleAnimationEvents 0.33 s apart after a first 0.33 s wait. For
        /// example, a failed proc puts a blank step first, so the "Failed" popup appears at about
        /// 0.66 s.
        /// </summary>
        public void ShowEffectsForActionResult(SkillActionResult eventToResolve)
        {
            List<Action> animationEvents = new List<Action>();

            if (!eventToResolve.didProc)
            {
                if (eventToResolve.actor != null && battleStateData.modelToViewCardStateDict.ContainsKey(eventToResolve.actor))
                {
                    BattleStageCharacterOrg user = battleStateData.modelToViewCardStateDict[eventToResolve.actor];

                    animationEvents.Add(() => { }); // Display blank popup in case any of the supporting events include UpdateBars calls.
                    animationEvents.Add(() =>
                    {
                        user.Popcorn(LocalizationManager.GetInstance().GetString("kLang_Battle.Failed"),
                            PopcornDisplay.None);
                    });
                }
            }
            else if (eventToResolve.target != null && battleStateData.modelToViewCardStateDict.ContainsKey(eventToResolve.target))
            {
                BattleStageCharacterOrg target = battleStateData.modelToViewCardStateDict[eventToResolve.target];

                CombatCardState targetState = target.GetCombatCardState();

                // The numbers shown come from the target's last raw damage, not from damageAmount.
                // A target that died loses its target selection so it is not kept as the selected
                // target.
                if (eventToResolve.damageAmount > 0)
                {
                    if (targetState.IsAlive())
                    {
                        target.DoImpactAnimation();
                        target.DamagePopcorn(FormatDamageValue(targetState), PopcornDisplay.Damaging);
                        animationEvents.Add(target.UpdateBars);
                    }
                    else
                    {
                        target.DoDeathAnimation();
                        target.DamagePopcorn(FormatDamageValue(targetState), PopcornDisplay.Damaging);
                        if (battleStateData.selectedTargetCharacter == target)
                        {
                            BattleStageViewUtility.SelectCharacterAsTarget(battleStateData, null);
                        }
                    }
                }

                // A resurrecting target has its death animation undone now and again in the
                // delayed step, together with a popup. Its on-death-skills waiting flag is cleared
                // here, as soon as the result is shown.
                if (eventToResolve.resurrectHealAmount != 0)
                {
                    if (targetState.IsResurrecting())
                    {
                        target.UndoDeathAnimation();
                        animationEvents.Add(() =>
                        {
                            target.UndoDeathAnimation();
                            target.Popcorn(
                                LocalizationManager.GetInstance().GetString("kLang_Battle.Resurrected"),
                                PopcornDisplay.None);
                        });
                        targetState.ClearOnDeathSkillsWaitingFlag();
                    }

                    if (targetState.IsAlive())
                    {
                        animationEvents.Add(() =>
                            target.Popcorn(FormatHealingValue(targetState), PopcornDisplay.Healing));
                    }
                }

                // Each result flag adds its own popup, in the order Defend, Dodge, Critical,
                // Resist, Immune, so one result can show several.
                if (eventToResolve.damageResultFlag.HasFlag(SkillActionResult.DamageResultFlag.Defend))
                {
                    animationEvents.Add(() =>
                        target.Popcorn(LocalizationManager.GetInstance().GetString("kLang_Battle.Defended"),
                            PopcornDisplay.None));
                }

                if (eventToResolve.damageResultFlag.HasFlag(SkillActionResult.DamageResultFlag.Dodge))
                {
                    animationEvents.Add(() =>
                    {
                        target.Popcorn(LocalizationManager.GetInstance().GetString("kLang_Battle.Dodged"),
                            PopcornDisplay.None);
                        AudioManager.GetInstance().PlayOneShotClip(view.missAudioClip);
                    });
                }

                if (eventToResolve.damageResultFlag.HasFlag(SkillActionResult.DamageResultFlag.Critical))
                {
                    animationEvents.Add(() =>
                        target.Popcorn(LocalizationManager.GetInstance().GetString("kLang_Battle.Critical"),
                            PopcornDisplay.None));
                }

                if (eventToResolve.damageResultFlag.HasFlag(SkillActionResult.DamageResultFlag.Resist))
                {
                    animationEvents.Add(() =>
                        target.Popcorn(LocalizationManager.GetInstance().GetString("kLang_Battle.Resisted"),
                            PopcornDisplay.None));
                }

                if (eventToResolve.damageResultFlag.HasFlag(SkillActionResult.DamageResultFlag.Immune))
                {
                    animationEvents.Add(() =>
                        target.Popcorn(LocalizationManager.GetInstance().GetString("kLang_Battle.Immune"),
                            PopcornDisplay.None));
                }

                if (eventToResolve.healAmount > 0)
                {
                    // The healing text is formatted now, so the popup shows the value at this
                    // moment even though it appears later.
                    string popcornText = FormatHealingValue(targetState);

                    animationEvents.Add(() => target.DamagePopcorn(popcornText, PopcornDisplay.Healing));

                    animationEvents.Add(target.UpdateBars);
                }
                else if (eventToResolve.healAmount < 0)
                {
                    if (targetState.IsAlive())
                    {
                        target.DoImpactAnimation();
                        target.DamagePopcorn(FormatDamageValue(targetState), PopcornDisplay.Damaging);
                        animationEvents.Add(target.UpdateBars);
                    }
                    else
                    {
                        target.DoDeathAnimation();
                        target.DamagePopcorn(FormatDamageValue(targetState), PopcornDisplay.Damaging);
                        if (battleStateData.selectedTargetCharacter == target)
                        {
                            BattleStageViewUtility.SelectCharacterAsTarget(battleStateData, null);
                        }
                    }
                }
            }

            // No coroutine is started when nothing was deferred; OnHide cancels any that are
            // running.
            if (animationEvents.Count > 0)
            {
                StartCoroutine(DoMultipleAnimationEvents(animationEvents));
            }
        }

        /// <summary>
        /// Targets without a view are skipped with a warning. UseSkillType is turned into the
        /// AnimationTypes member named after the skill type (Special1 becomes Special1), and
        /// Enum.Parse throws ArgumentException if no member has that name. Afterwards it records
        /// the animating character and sets a 0.5 s minimum, which ProcessSkillAction waits on.
        /// </summary>
        public void TriggerSkillAnimationForCombatCard(SkillAction skillActionToAnimate)
        {
            if (skillActionToAnimate == null)
            {
                Debug.LogWarningFormat("[{0}] <color=yellow>Null or unavailable skillAction</color> when triggering skill animation.", GetType().Name);
                return;
            }

            // Organize the targets for this animation into a List<BattleStageCharacterOrg> so that we can easily pass it into the animation calls.
            List<CombatCardState> targets = skillActionToAnimate.GetValidTargets();
            List<BattleStageCharacterOrg> targetViews = new List<BattleStageCharacterOrg>();
            if (targets != null)
            {
                
                foreach (CombatCardState target in targets)
                {
                    if (target == null || !battleStateData.modelToViewCardStateDict.ContainsKey(target))
                    {
                        Debug.LogWarningFormat("[{0}] <color=yellow>Unexpected null or unavailable target</color> when triggering skill animation.", GetType().Name);
                        continue;
                    }

                    targetViews.Add(battleStateData.modelToViewCardStateDict[target]);
                }
            }

            Skill skillSource = skillActionToAnimate.GetOwningSkill();
            CombatCardState owner = skillSource.GetOwner();
            // The owner must have a view entry, or the indexer throws KeyNotFoundException.
            BattleStageCharacterOrg ownerView = battleStateData.modelToViewCardStateDict[owner];
            Skill.SkillTypes skillType = skillSource.GetSkillType();
            SkillAction.AnimationTypes animationType = skillActionToAnimate.skillActionAnimation;
            if (animationType == SkillAction.AnimationTypes.UseSkillType)
            {
                animationType = (SkillAction.AnimationTypes) Enum.Parse(typeof(SkillAction.AnimationTypes), skillType.ToString());
            }

            // Cleared before starting, so the callback or ProcessSkillAction's idle check can tell
            // whether results were shown.
            skillActionEventTriggered = false;
            switch (animationType)
            {
                case SkillAction.AnimationTypes.Basic:
                    ownerView.DoBasicAnimation(OnSkillActionEvent, skillSource, targetViews);
                    break;
                case SkillAction.AnimationTypes.Special1:
                    ownerView.DoSpecialAnimation(OnSkillActionEvent, skillSource, targetViews);
                    break;
                case SkillAction.AnimationTypes.Special2:
                    ownerView.DoSpecialAnimation(OnSkillActionEvent, skillSource, targetViews);
                    break;
                case SkillAction.AnimationTypes.Environment:
                    // nop
                    break;
                case SkillAction.AnimationTypes.Unique1:
                    ownerView.DoUniqueAnimation(OnSkillActionEvent, skillSource, targetViews);
                    break;
                case SkillAction.AnimationTypes.Unique2:
                    ownerView.DoUniqueAnimation(OnSkillActionEvent, skillSource, targetViews);
                    break;
                case SkillAction.AnimationTypes.Flourish:
                    ownerView.DoFlourishAnimation();
                    // Flourish gets no callback, so the results are shown right away.
                    OnSkillActionEvent();
                    break;
                default:
                    throw new UnityException(string.Format("{0} is not implemented for animation.", skillType));
            }

            view.minAnimationTimer = 0.5f;

            battleStateData.animatingCharacter = ownerView;

            // Since the animation is started from the skill button on the action panel, close the panel.
            view.playerActionsPanel.Hide();

            // Since the animation is started from the skill button on the action panel, deselect any selected character so that they aren't shown on deck.
            BattleStageViewUtility.SelectCharacter(battleStateData, null);

        }


        /// <summary>
        /// Each action runs after a 0.33 s pause, including the first one. One WaitForSeconds
        /// instance is reused for every pause.
        /// </summary>
        IEnumerator DoMultipleAnimationEvents(List<Action> actions)
        {
            WaitForSeconds pauseTime = new WaitForSeconds(0.33f);

            // Wait for a little bit before starting the animation steps
            yield return pauseTime;

            foreach (Action FireAction in actions)
            {
                FireAction.Invoke();
                yield return pauseTime;
            }
        }

        /// <summary>
        /// Prefixes the state's last raw damage with a minus sign, e.g. 120 becomes "-120".
        /// </summary>
        string FormatDamageValue(CombatCardState ccs)
        {
            return string.Format("-{0}", ccs.GetLastRawAmountOfDamage());
        }

        /// <summary>
        /// Prefixes the last raw healing with a plus sign, e.g. 45 becomes "+45".
        /// </summary>
        string FormatHealingValue(CombatCardState ccs)
        {
            return string.Format("+{0}", ccs.GetLastRawAmountOfHealing());
        }
    }
}
