/*
 * Connects the shipments view to application-wide signals. It subscribes when registered and
 * unsubscribes when removed. The setup signal hides the view, the start signal calls its Init, and
 * player-model updates are forwarded so the view can refresh.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.command.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShipmentsViewMediator : EventMediator
    {
        [Inject]
        public ShipmentsView view
        {
            get;
            set;
        }

        [Inject]
        public SetupSignal setupSignal
        {
            get;
            set;
        }

        [Inject]
        public StartSignal readySignal
        {
            get;
            set;
        }
        
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal
        {
            get;
            set;
        }

        /// <summary>
        /// Each listener added here has a matching removal in OnRemove; a new signal needs both, or
        /// the handler stays attached after the mediator is removed.
        /// </summary>
        public override void OnRegister()
        {
            this.setupSignal.AddListener(this.OnSetupDetected);
            this.readySignal.AddListener(this.OnStartDetected);

            this.playerModelUpdatedSignal.AddListener(this.OnPlayerModelUpdated);
        }

        /// <summary>
        /// The null checks let removal proceed if injection never filled a signal.
        /// </summary>
        public override void OnRemove()
        {
            if (this.setupSignal != null)
            {
                this.setupSignal.RemoveListener(this.OnSetupDetected);
            }

            if (this.readySignal != null)
            {
                this.readySignal.RemoveListener(this.OnStartDetected);
            }

            if (this.playerModelUpdatedSignal != null)
            {
                this.playerModelUpdatedSignal.RemoveListener(this.OnPlayerModelUpdated);
            }
        }

        protected void OnSetupDetected()
        {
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
