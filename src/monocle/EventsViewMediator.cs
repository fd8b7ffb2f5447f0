/*
 * Connects the injected EventsView to three injected signals for as long as the mediator is
 * registered. A setup signal hides the view, a start signal calls its Init, and player-model
 * updates go straight to the view's own handler. OnRemove detaches the same three delegates so no
 * listener outlives the mediator.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
    public class EventsViewMediator : EventMediator
    {
        [Inject]
        public EventsView view { get; set; }
        [Inject]
        public SetupSignal setupSignal {get;set;}
        [Inject]
        public StartSignal readySignal { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        override public void OnRegister()
        {
            this.setupSignal.AddListener(this.OnSetupDetected);
            this.readySignal.AddListener(this.OnStartDetected);
            // Listens with the view's method itself, not this class's wrapper, so the removal must
            // name that same view method to match.
            this.playerModelUpdatedSignal.AddListener(this.view.OnPlayerModelUpdated);
        }

        override public void OnRemove()
        {
            this.setupSignal.RemoveListener(this.OnSetupDetected);
            this.readySignal.RemoveListener(this.OnStartDetected);
            this.playerModelUpdatedSignal.RemoveListener(this.view.OnPlayerModelUpdated);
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
