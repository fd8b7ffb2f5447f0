/*
 * Links the level-up popup to its signals. Setup hides it, start initialises it, and the show
 * signal's four arguments are passed unchanged to the view's Show. OnRegister and OnRemove must
 * list the same three subscriptions.
 */
using strange.extensions.mediation.impl;
using System;
using UnityEngine;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle {
	public class CardLevelUpPopupViewMediator : EventMediator
	{
		[Inject]
		public CardLevelUpPopupView view{get;set;}

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.SetupSignal setupSignal { get; set; }

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.StartSignal readySignal { get; set; }

		[Inject]
		public ShowCardLevelUpPopupViewSignal<bool, int, CardInfo, Action> showViewSignal { get; set; }


		public override void OnRegister ()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			// Show is the listener directly, so the dispatcher's arguments map one to one onto
			// Show's parameters.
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
				// On setup Hide also runs any callback left over from an earlier Show.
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
