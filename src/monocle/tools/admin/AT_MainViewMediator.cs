/*
 * Connects AT_MainView to signals: a bool payload on showMainViewSignal is passed to view.Show,
 * and StartSignal initializes the view and then hides it. OnRemove detaches both listeners, so a
 * removed view gets no later calls.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using jalvabex.prirovex.sharedcomponents;

namespace jalvabex.prirovex.monocle.tools.admin
{
   	public class AT_MainViewMediator : EventMediator
	{
		[Inject]
		public AT_MainView view { get; set; }
		[Inject]
		public SetupSignal setupSignal { get; set; }
		[Inject]
		public StartSignal readySignal { get; set; }
		[Inject]
		public AT_ShowMainViewSignal<bool> showMainViewSignal { get; set; }

		public override void OnRegister()
		{
			readySignal.AddListener(OnStartDetected);
			showMainViewSignal.AddListener(view.Show);
		}

		public override void OnRemove()
		{
			readySignal.RemoveListener(OnStartDetected);
			showMainViewSignal.RemoveListener(view.Show);
		}

		protected void OnStartDetected()
		{
			// Init must come before Hide, so the view is built before it is hidden.
			if (view != null)
			{
				view.Init();
				view.Hide();
			}
		}
	}
}
