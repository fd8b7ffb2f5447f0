/*
 * Connects BackgroundView to app signals: setup hides it, start calls its Init, and each
 * ShowBackgroundViewSignal dispatch passes its int straight to Show. Listeners are added on
 * register and removed on removal in matching pairs.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class BackgroundViewMediator : EventMediator
	{
		[Inject]
		public BackgroundView view { get; set; }

		[Inject]
		public SetupSignal setupSignal{ get; set; }

		[Inject]
		public StartSignal readySignal{ get; set; }

		[Inject]
		public ShowBackgroundViewSignal<int> showBackgroundViewSignal{ get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);

			showBackgroundViewSignal.AddListener(view.Show);
		}

		public override void OnRemove()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);

			// Removing view.Show works because a new delegate for the same method and target
			// compares equal to the one that was added.
			showBackgroundViewSignal.RemoveListener(view.Show);
		}

		protected void OnSetupDetected()
		{
			if(view != null)
			{
				view.Hide();
			}
		}

		protected void OnStartDetected()
		{
			if(view != null)
			{
				view.Init();
			}
		}
	}
}
