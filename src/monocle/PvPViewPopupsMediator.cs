/*
 * Connects the PvP popups view to app-wide signals. OnRegister subscribes handlers to the setup,
 * start, player-model-updated, show-popups and FTUE-highlight signals, and OnRemove unsubscribes
 * the same ones. Setup hides the view, start initializes it, and the show signal hands its
 * PvPViewPopupsParams straight to the view's Show. Three of the five listeners are the view's own
 * methods, so those signals reach the view without passing through the mediator.
 */
using jalvabex.prirovex.monocle.server.Requests;
using System;
using System.Collections.Generic;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MoPub = NendUnityPlugin.AD.MoPub;
using ServerRequests = jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// This is the payload of ShowPvPViewPopupsSignal. The mediator does not read or change it; it
    /// goes straight to the view's Show.
    /// </summary>
    public class PvPViewPopupsParams : IViewParams
    {
        public PvPView parentPvPView;
        public bool showTerritoryDetails;
        public IslandTerritoryDefinition islandTerritoryDefinition;
        public List<PvpLeaderboardEntryInfo> opponentsAtLocation;
    }

    public class PvPViewPopupsMediator : EventMediator
    {
        public PvPViewPopupsMediator()
        {
        }

        [Inject]
        public global::jalvabex.prirovex.monocle.PvPViewPopups view { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.SetupSignal setupSignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.StartSignal readySignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.monocle.ShowPvPViewPopupsSignal<PvPViewPopupsParams> showPvPViewPopupsSignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.monocle.TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }



        /// <summary>
        /// The view methods are subscribed as delegates bound to the injected view. This means the
        /// view must already be injected when OnRegister runs, or building those delegates would
        /// throw.
        /// </summary>
        public override void OnRegister()
        {
            //setup event listeners here
            this.setupSignal.AddListener(this.OnSetupDetected);
            this.readySignal.AddListener(this.OnStartDetected);
            this.playerModelUpdatedSignal.AddListener(this.view.OnPlayerModelUpdated);

            this.showPvPViewPopupsSignal.AddListener(this.view.Show);

            this.tellFtuePopupViewAboutHighlightElementSignal.AddListener(this.view.FtueNeedsHighlightElement);
        }

        /// <summary>
        /// Each call here removes the same method group on the same target that OnRegister added.
        /// Such delegates compare equal, so every listener is detached and the order of removal
        /// does not matter.
        /// </summary>
        public override void OnRemove()
        {
            // unregister events
            this.setupSignal.RemoveListener(this.OnSetupDetected);
            this.readySignal.RemoveListener(this.OnStartDetected);
            this.playerModelUpdatedSignal.RemoveListener(this.view.OnPlayerModelUpdated);

            this.tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(this.view.FtueNeedsHighlightElement);

            this.showPvPViewPopupsSignal.RemoveListener(this.view.Show);
        }

        /// <summary>
        /// This runs when setup is dispatched, before the start signal, so the popups begin hidden
        /// until the game has finished loading.
        /// </summary>
        protected void OnSetupDetected()
        {
            if (this.view != null)
            {
                this.view.Hide();
            }
        }

        /// <summary>
        /// The start signal is injected under the name readySignal. Init runs only once setup has
        /// hidden the view.
        /// </summary>
        protected void OnStartDetected()
        {
            if (this.view != null)
            {
                this.view.Init();
            }
        }

        protected void OnPlayerModelUpdated()
        {
            this.view.OnPlayerModelUpdated();
        }

    }
}
