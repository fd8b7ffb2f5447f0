/*
 * Links the main view to two signals while it is registered. StartSignal makes it initialize and
 * then show with null parameters. The show-main-view signal passes its parameters straight to
 * view.Show. OnRemove detaches both listeners.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle.tools
{
	public class ST_MainViewMediator : EventMediator
	{
		[Inject]
		public ST_MainView view { get; set; }

		[Inject]
		public StartSignal startSignal { get; set; }

		[Inject]
		public ST_ShowMainViewSignal<IViewParams> showMainViewSignal { get; set; }

		public override void OnRegister()
		{
			startSignal.AddListener(OnStartDetected);
			showMainViewSignal.AddListener(view.Show);
		}

		public override void OnRemove()
		{
			startSignal.RemoveListener(OnStartDetected);
			showMainViewSignal.RemoveListener(view.Show);
		}

		protected void OnStartDetected()
		{
			if (view != null)
			{
				view.Init();
				view.Show(null);
			}
		}
	}
}
