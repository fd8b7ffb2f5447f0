/*
 * While registered, the mediator connects the details view to four signals. The ID-based show
 * signal calls PopulateAndShow and the profile-based one calls PopulateAndShowWithProfile. The
 * setup signal hides the view and the start signal calls its Init. OnRemove detaches the same four
 * listeners.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class PlayerDetailsPopupViewMediator : EventMediator
    {
        [Inject]
        public PlayerDetailsPopupView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public StartSignal readySignal { get; set; }

        [Inject]
        public ShowPlayerDetailsPopupViewSignal<string> showViewSignal { get; set; }

        [Inject]
        public ShowPlayerDetailsPopupViewSignal<PlayerInfo> showViewSignalWithProfile { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            showViewSignal.AddListener(view.PopulateAndShow);
            showViewSignalWithProfile.AddListener(view.PopulateAndShowWithProfile);
        }

        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
            readySignal.RemoveListener(OnStartDetected);
            showViewSignal.RemoveListener(view.PopulateAndShow);
            showViewSignalWithProfile.RemoveListener(view.PopulateAndShowWithProfile);
        }

        protected void OnSetupDetected()
        {
            if (view != null)
            {
                view.Hide();
            }
        }

        /// <summary>
        /// Init sets which platform icon is visible. It runs once when the start signal fires, not
        /// each time the popup opens.
        /// </summary>
        protected void OnStartDetected()
        {
            if (view != null)
            {
                view.Init();
            }
        }
    }
}
