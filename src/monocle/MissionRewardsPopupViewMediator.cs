/*
 * Drives the mission rewards popup from shared signals. Setup hides it, start initialises it, and
 * the show signal passes a parameter bundle to the view's Show. OnRemove detaches each listener
 * only when its signal is non-null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using strange.extensions.mediation.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Payload for the show signal: item amount ranges by name, the reward list, and a callback for
    /// when the popup closes.
    /// </summary>
    public class MissionRewardsPopupViewParams
    {
        public Dictionary<string, MinMaxAmounts> itemsAmountsList;
        public List<InventoryInfo> rewardsList;
        public Action closeCallback;
    }

    public class MissionRewardsPopupViewMediator : EventMediator
    {
        [Inject]
        public MissionRewardsPopupView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public StartSignal readySignal { get; set; }

        [Inject]
        public ShowMissionRewardsPopupViewSignal<MissionRewardsPopupViewParams> showViewSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            showViewSignal.AddListener(view.Show);
        }

        /// <summary>
        /// Each removal is null-guarded, so a signal that was never injected is skipped instead of
        /// throwing.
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
            if (showViewSignal != null)
            {
                showViewSignal.RemoveListener(view.Show);
            }
        }

        /// <summary>
        /// Does nothing if the view is already null when setup fires.
        /// </summary>
        protected void OnSetupDetected()
        {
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
    }
}
