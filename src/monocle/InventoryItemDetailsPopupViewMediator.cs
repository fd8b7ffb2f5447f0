/*
 * Holds the arguments for opening the item details popup and connects the popup view to
 * application signals. When the framework registers the mediator, OnRegister subscribes to four
 * signals, and OnRemove unsubscribes from the same four. Setup hides the view and start
 * initialises it. Show and player-model updates go straight to the view's own methods. The
 * register and remove lists must stay in step, or a removed view keeps receiving dispatches.
 */
using System;
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using System.Linq;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class ShowInventoryItemDetailsParams {
        public string itemId = string.Empty;
        public int requiredAmount = -1;
        public CardStateInfo cardStateInfo;
        public Action callbackOnClose;
    }

    /// <summary>
    /// Injected properties are filled before OnRegister runs, which is why OnRegister can use view
    /// and the signals directly.
    /// </summary>
    public class InventoryItemDetailsPopupViewMediator : EventMediator
    {
        public InventoryItemDetailsPopupViewMediator()
        {}

        [Inject]
		public InventoryItemDetailsPopupView view { get; set; }

		[Inject]
		public SetupSignal setupSignal { get; set; }

        [Inject]
		public StartSignal readySignal { get; set; }

        [Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showViewSignal { get; set; }

		public override void OnRegister()
        {
			setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
			// The listener is the view's own method, so Show receives the
			// ShowInventoryItemDetailsParams passed on dispatch.
			showViewSignal.AddListener(view.Show);
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
		}

        // Callback occurs when we've removed the mediator from a view.
		public override void OnRemove()
		{
			setupSignal.RemoveListener(OnSetupDetected);
            readySignal.RemoveListener(OnStartDetected);
            // RemoveListener must name the same method group used in OnRegister, or the view stays
            // subscribed.
            showViewSignal.RemoveListener(view.Show);
            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
		}

        protected void OnSetupDetected()
        {
			// The view is checked for null here before use, unlike in OnRegister and OnRemove.
			if(view != null) {
                view.Hide();
            }
        }

        protected void OnStartDetected() 
        {
            // Guarantees that all mediators have been registered and listening for the StartSignal.
            if(view != null) {
                view.Init();
            }
        }

        protected void OnPlayerModelUpdated() {
            view.OnPlayerModelUpdated();
        }
    }
}
