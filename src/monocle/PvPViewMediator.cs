/*
 * Connects a PvPView to app-wide signals. A setup signal hides the view and a start signal
 * initialises it. Player model updates and FTUE highlight requests are routed straight to the
 * view's own methods. OnRemove detaches the same four listeners that OnRegister attaches, so a
 * removed view stops receiving dispatches.
 */
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using System;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class PvPViewMediator : global::strange.extensions.mediation.impl.EventMediator
    {
        public PvPViewMediator()
        {
        }

        [Inject]
        public global::jalvabex.prirovex.monocle.PvPView view { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.SetupSignal setupSignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.StartSignal readySignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.monocle.TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }




        /// <summary>
        /// Every AddListener here must have a matching RemoveListener in OnRemove. Otherwise the
        /// signal keeps calling into a view that has been removed.
        /// </summary>
        public override void OnRegister()
        {
            //setup event listeners here
            this.setupSignal.AddListener(this.OnSetupDetected);
            this.readySignal.AddListener(this.OnStartDetected);
            this.playerModelUpdatedSignal.AddListener(this.view.OnPlayerModelUpdated);

            this.tellFtuePopupViewAboutHighlightElementSignal.AddListener(this.view.FtueNeedsHighlightElement);
        }

        public override void OnRemove()
        {
            // unregister events
            this.setupSignal.RemoveListener(this.OnSetupDetected);
            this.readySignal.RemoveListener(this.OnStartDetected);
            this.playerModelUpdatedSignal.RemoveListener(this.view.OnPlayerModelUpdated);

            this.tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(this.view.FtueNeedsHighlightElement);
        }

        protected void OnSetupDetected()
        {
            // The view can be gone by the time a signal arrives, so each handler checks for null
            // before calling it.
            if (this.view != null)
            {
                this.view.Hide();
            }
        }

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
