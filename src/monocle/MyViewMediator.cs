/*
 * Connects MyView to app-wide signals: setup hides the view, start initializes it, and player
 * model updates go straight to the view. Listeners are added in OnRegister and removed in
 * OnRemove.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle {
	public class MyViewMediator : EventMediator {
		[Inject]
		public MyView view {get;set;}

		[Inject]
		public SetupSignal setupSignal {get;set;}

		[Inject]
		public StartSignal readySignal {get;set;}

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal {get;set;}
		
		public override void OnRegister() {
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			// Subscribes the view's own method, so the view must already be injected here;
			// OnRemove removes that same method.
			playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
		}
		
		public override void OnRemove() {
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
		}
		
		protected void OnSetupDetected() {
			if(view != null) { 
				view.Hide();
			}
		}
		
		protected void OnStartDetected() {
			if(view != null) {
				view.Init();
			}
		}
		
		protected void OnPlayerModelUpdated() {
			view.OnPlayerModelUpdated();
		}
	}
}
