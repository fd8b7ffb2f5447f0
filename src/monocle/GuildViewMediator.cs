/*
 * Connects GuildView to app-wide signals. When registered it adds listeners for setup, start, FTUE
 * highlight requests, player-model updates, guild-state changes and quest updates, and when
 * removed it detaches those same listeners. Setup hides the view and start calls Init. Guild-state
 * and quest updates both lead to OnGuildStateChanged.
 */
using System;
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class GuildViewMediator : EventMediator
    {
        #region Inject View
        [Inject]
        public GuildView view { get; set; }
        #endregion

        #region Inject Signals
        [Inject] public SetupSignal setupSignal { get; set; }
        [Inject] public StartSignal readySignal { get; set; }
        [Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
        [Inject] public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }
        [Inject] public GuildStateChangedSignal guildStateChangedSignal { get; set; }
        [Inject] public QuestsUpdatedSignal questsUpdatedSignal { get; set; }
        #endregion

        /// <summary>
        /// Most listeners are the view's own methods, so signals reach GuildView without passing
        /// through the mediator.
        /// </summary>
        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
            guildStateChangedSignal.AddListener(view.OnGuildStateChanged);
            // Quest updates reuse the guild-state handler, so the guild page refreshes when quests
            // change.
            questsUpdatedSignal.AddListener(view.OnGuildStateChanged);
        }

        /// <summary>
        /// Each signal is null-checked before removal, so teardown does not throw if a signal was
        /// never injected.
        /// </summary>
        public override void OnRemove()
        {
            if (setupSignal != null)
            {
                setupSignal.RemoveListener(OnSetupDetected);
            }
            if (readySignal != null)
            {
                readySignal.RemoveListener(OnStartDetected);
            }
            if (tellFtuePopupViewAboutHighlightElementSignal != null)
            {
                tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
            }
            if (playerModelUpdatedSignal != null)
            {
                playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
            }
            if (guildStateChangedSignal != null)
            {
                guildStateChangedSignal.RemoveListener(view.OnGuildStateChanged);
            }
            if (questsUpdatedSignal != null)
            {
                questsUpdatedSignal.RemoveListener(view.OnGuildStateChanged);
            }
        }

        protected void OnSetupDetected()
        {
            // The view is hidden on setup, so the guild screen starts closed until something calls
            // Show.
            if (view != null)
            {
                view.Hide();
            }
        }

        protected void OnStartDetected()
        {
            if (view != null)
            {
                view.Init();
            }
        }

        /// <summary>
        /// Forwards player-model updates to the view, which applies them only while active.
        /// </summary>
        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
    }
}
