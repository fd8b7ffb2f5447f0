/*
 * Connects the injected CardInfoView to three shared signals. Setup hides the view, start
 * initialises it, and player model updates go straight to the view's own handler. OnRegister adds
 * the subscriptions and OnRemove takes the same three away. Any listener added in one method needs
 * a matching removal in the other, or the signal keeps calling into a removed view.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle {
	public class CardInfoViewMediator : EventMediator
	{
		[Inject]
		public CardInfoView view{get;set;}
		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.SetupSignal setupSignal { get; set; }

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.StartSignal readySignal { get; set; }

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.PlayerModelUpdatedSignal playerModelUpdatedSignal{get;set;}

		public override void OnRegister ()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			// The view's method is subscribed directly, so each update reaches CardInfoView
			// without passing through this mediator.
			playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
		}

		public override void OnRemove ()
		{
			// Each removal mirrors an add in OnRegister and passes the same method group.
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
		}

		/// <summary>
		/// The null checks guard against a signal arriving when no view has been injected.
		/// </summary>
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

		protected void OnPlayerModelUpdated()
		{
			view.OnPlayerModelUpdated ();
		}
	}
}
