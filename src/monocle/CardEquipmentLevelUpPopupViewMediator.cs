/*
 * Mediates the card equipment level-up popup by wiring the show signal straight to the view's Show
 * and the setup and start signals to Hide and Init. OnRemove unhooks all three listeners. Setup
 * hides the popup and start initializes it, each only when a view is injected.
 */
using strange.extensions.mediation.impl;

using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle {
	public class CardEquipmentLevelUpPopupViewMediator : EventMediator
	{
		[Inject]
		public CardEquipmentLevelUpPopupView view{get;set;}

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.SetupSignal setupSignal { get; set; }

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.StartSignal readySignal { get; set; }

		[Inject]
		public ShowCardEquipmentLevelUpPopupViewSignal<CardInfo> showViewSignal { get; set; }


		public override void OnRegister ()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			showViewSignal.AddListener (view.Show);
		}

		public override void OnRemove ()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			showViewSignal.RemoveListener (view.Show);
		}

		protected void OnSetupDetected ()
		{
			if (view != null)
			{
				view.Hide ();
			}
		}

		protected void OnStartDetected()
		{
			if (view != null)
			{
				view.Init ();
			}
		}
	}
}
