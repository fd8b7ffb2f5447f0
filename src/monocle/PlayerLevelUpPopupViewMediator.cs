/*
 * While registered, the mediator routes the show signal's response and callback into the view's
 * ShowLevelUpResult and hides the view when the setup signal fires. OnRemove detaches both
 * listeners.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.mediation.impl;
using UnityEngine;
using System;

namespace jalvabex.prirovex.monocle
{
    public class PlayerLevelUpPopupViewMediator : EventMediator
    {
        [Inject]
        public PlayerLevelUpPopupView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public ShowPlayerLevelUpPopupViewSignal<LevelUpResponse,Action> showPlayerLevelUpPopupViewSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            // The signal's two arguments map one-to-one onto ShowLevelUpResult's two parameters.
            showPlayerLevelUpPopupViewSignal.AddListener(view.ShowLevelUpResult);
        }

        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
            showPlayerLevelUpPopupViewSignal.RemoveListener(view.ShowLevelUpResult);
        }

        protected void OnSetupDetected()
        {
            if (view != null)
            {
                view.Hide();
            }
        }
    }
}
