/*
 * Mediator that waits for the start signal, then initializes its injected view and hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.command.api;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_WalkCampaignViewMediator : EventMediator
	{
		public CT_WalkCampaignViewMediator() : base()
		{
		}

		[Inject]
		public CT_WalkCampaignView view { get; set; }

		[Inject]
		public SetupSignal setupSignal { get; set; }

		[Inject]
		public StartSignal readySignal { get; set; }

		public override void OnRegister()
		{
			// Registering here and removing in OnRemove keeps the listener from outliving the
			// mediator.
			readySignal.AddListener(OnStartDetected);
		}

		public override void OnRemove()
		{
			readySignal.RemoveListener(OnStartDetected);
		}

		protected void OnStartDetected()
		{
			if (view != null)
			{
				// Init runs before Hide, so the view is set up even though it starts hidden.
				view.Init();
				view.Hide();
			}
		}
	}
}
