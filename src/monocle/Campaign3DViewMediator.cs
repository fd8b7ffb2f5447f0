/*
 * Connects the injected Campaign3DView to four signals. The setup signal hides the view, the start
 * signal initializes it, and the show and set-side signals pass their Campaign3DViewParams
 * straight to the view. OnRegister adds these listeners and OnRemove takes them off again using
 * the same delegates.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class Campaign3DViewMediator : EventMediator
    {
		public Campaign3DViewMediator() { }

		[Inject]
		public Campaign3DView view { get; set; }

		[Inject]
		public ShowCampaign3DViewSignal<Campaign3DViewParams> showCampaign3DViewSignal { get; set; }

		[Inject]
		public SetCampaign3DViewSideSignal<Campaign3DViewParams> setCampaign3DViewSideSignal { get; set; }

		[Inject]
		public SetupSignal setupSignal { get; set; }

		[Inject]
		public StartSignal readySignal { get; set; }



		public override void OnRegister()
        {
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			// Show is added directly as the listener, so it gets each params object exactly as it
			// was dispatched.
			showCampaign3DViewSignal.AddListener(view.Show);
			setCampaign3DViewSideSignal.AddListener(view.SetSide);
		}

		public override void OnRemove()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			// Delegates are matched by method and target, so view must still be the instance that
			// was subscribed in OnRegister.
			showCampaign3DViewSignal.RemoveListener(view.Show);
			setCampaign3DViewSideSignal.RemoveListener(view.SetSide);
		}

		protected void OnSetupDetected()
		{
			if (view != null) { view.Hide(); }
		}

		protected void OnStartDetected()
		{
			if (view != null) { view.Init(); }
		}

	}
}
