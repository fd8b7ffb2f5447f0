/*
 * Mediator that ties a settings popup view to three injected signals: setup hides the view, start
 * initializes it, and the show signal invokes the view's Show with no mediator handler in between.
 * Listeners are attached in OnRegister and detached in OnRemove, so the view reacts to these
 * signals only while it is registered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class SettingsPopupViewMediator : strange.extensions.mediation.impl.EventMediator
    {
        [Inject]
        public SettingsPopupView view { get; set; }

        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.SetupSignal setupSignal { get; set; }

        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.StartSignal readySignal { get; set; }

        [Inject]
        public ShowSettingsPopupViewSignal showViewSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(new Action(this.OnSetupDetected));
            readySignal.AddListener(new Action(this.OnStartDetected));
            // The view's Show method is the listener itself, so dispatching the show signal calls
            // it directly.
            showViewSignal.AddListener(view.Show);
        }

        public override void OnRemove()
        {
            if (setupSignal != null)
            {
                // In C#, delegates over the same target and method compare equal, so this new
                // Action matches the one added in OnRegister.
                setupSignal.RemoveListener(new Action(this.OnSetupDetected));
            }
            if (readySignal != null)
            {
                readySignal.RemoveListener(new Action(this.OnStartDetected));
            }
            if (showViewSignal != null)
            {
                showViewSignal.RemoveListener(view.Show);
            }
        }

        protected void OnSetupDetected()
        {
            if(view != null)
            {
                view.Hide();
            }
        }

        protected void OnStartDetected()
        {
            if(view != null)
            {
                view.Init();
            }
        }
    }
}
