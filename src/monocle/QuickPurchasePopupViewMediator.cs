/*
 * Connects injected signals to the quick purchase popup view. A setup signal hides the view, a
 * start signal initializes it, and player model updates and show requests go straight to the
 * view's own methods. OnRemove detaches exactly the handlers that OnRegister attached, so a view
 * that is removed no longer receives signals.
 */
using UnityEngine;
using Monocle = jalvabex.prirovex.monocle;
using Core = jalvabex.prirovex.sharedcomponents.core;
using Components = jalvabex.prirovex.sharedcomponents;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
	public class QuickPurchasePopupViewMediator : EventMediator
	{
		public QuickPurchasePopupViewMediator() {}

		[Inject] public QuickPurchasePopupView view { get; set; }
		[Inject] public Core.SetupSignal setupSignal { get; set; }
		[Inject] public Core.StartSignal readySignal { get; set; }
		[Inject] public Core.PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
		[Inject] public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal { get; set; }

		public override void OnRegister ()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			
			// The handler is the view's method rather than this mediator's OnPlayerModelUpdated,
			// so the same method group must be passed to RemoveListener for removal to match.
			playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
			
			showQuickPurchasePopupViewSignal.AddListener(view.Show);
		}

		public override void OnRemove ()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			
			playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
			
			showQuickPurchasePopupViewSignal.RemoveListener(view.Show);
		}

		/// <summary>
		/// Both lifecycle handlers skip work when no view is injected.
		/// </summary>
		protected void OnSetupDetected ()
		{
			if (view != null)
				view.Hide ();
		}

		protected void OnStartDetected ()
		{
			if (view != null) {
				view.Init ();
			}
		}
		
		protected void OnPlayerModelUpdated ()
		{
			view.OnPlayerModelUpdated ();
		}
	}
}
