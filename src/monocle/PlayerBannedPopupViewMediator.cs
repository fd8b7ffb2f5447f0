/*
 * While registered, the mediator routes the show signal's parameters straight into the view's Show
 * and hides the view when the setup signal fires. OnRemove detaches the same two listeners so the
 * view is no longer called after removal.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using System;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Payload of the show signal. closedCallback may be left null, and the view checks for that
    /// before calling it.
    /// </summary>
    [Serializable]
    public class PlayerBannedPopupViewParams
    {
        public Action closedCallback;
    }

    public class PlayerBannedPopupViewMediator : EventMediator
    {
        [Inject]
        public PlayerBannedPopupView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public ShowPlayerBannedPopupViewSignal<PlayerBannedPopupViewParams> showPlayerBannedPopupViewSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            showPlayerBannedPopupViewSignal.AddListener(view.Show);
        }

        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
            showPlayerBannedPopupViewSignal.RemoveListener(view.Show);
        }

        protected void OnSetupDetected()
        {
            if(view != null)
            {
                view.Hide();
            }
        }
    }
}
