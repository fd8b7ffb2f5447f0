/*
 * Connects the four show signals to the matching ConnectionErrorView methods for as long as the
 * mediator is registered.
 */
using jalvabex.prirovex.monocle;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
    public class ConnectionErrorViewMediator : EventMediator
    {
		#region Injections

		[Inject] 
		public ConnectionErrorView view { get; set; }

		[Inject]
		public ShowConnectionErrorPopupSignal showConnectionErrorViewSignal { get; set; }

		[Inject]
		public ShowSessionExpiredPopupSignal showSessionExpiredViewSignal { get; set; }

		[Inject]
		public ShowMaintenanceModePopupSignal showMaintenanceModePopupSignal { get; set; }

		[Inject]
		public ShowForceUpgradePopupSignal<System.Action> showForceUpgradePopupSignal { get; set; }

		#endregion

		public override void OnRegister()
        {		
			showConnectionErrorViewSignal.AddListener (view.ShowConnectionError);
			showSessionExpiredViewSignal.AddListener (view.ShowSessionExpiredError);
			showMaintenanceModePopupSignal.AddListener (view.ShowMaintenanceModeError);
			showForceUpgradePopupSignal.AddListener(view.ShowForcedUpgradeError);
        }

        /// <summary>
        /// Removes exactly the listeners added in OnRegister, so signals dispatched after the view
        /// is removed no longer call into it. A new signal must be added to both methods.
        /// </summary>
        public override void OnRemove()
		{
			showConnectionErrorViewSignal.RemoveListener (view.ShowConnectionError);
			showSessionExpiredViewSignal.RemoveListener (view.ShowSessionExpiredError);
			showMaintenanceModePopupSignal.RemoveListener (view.ShowMaintenanceModeError);
			showForceUpgradePopupSignal.RemoveListener(view.ShowForcedUpgradeError);
        }

    }
}
