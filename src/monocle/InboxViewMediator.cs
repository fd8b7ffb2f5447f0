/*
 * Connects InboxView to injected signals: setup hides the view, start initializes it and inbox
 * updates refresh it.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class InboxViewMediator : EventMediator
	{
		[Inject]
		public InboxView view { get; set; }

		[Inject]
		public SetupSignal setupSignal { get; set; }

		[Inject]
		public StartSignal readySignal { get; set; }

		[Inject]
		public InboxUpdatedSignal inboxUpdatedSignal { get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			inboxUpdatedSignal.AddListener(OnInboxUpdated);
		}

		/// <summary>
		/// InboxUpdatedSignal is a cross-context singleton, so a listener left on it would keep
		/// calling into this mediator after removal.
		/// </summary>
		public override void OnRemove()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			inboxUpdatedSignal.RemoveListener(OnInboxUpdated);
		}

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

		protected void OnInboxUpdated()
		{
			view.OnInboxUpdated();
		}
	}
}
