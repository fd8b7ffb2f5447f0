/*
 * Connects a DebugCommandsView to app-wide signals. On register it subscribes its own setup and
 * start handlers and passes the show, player-model, quit, log-message and show-log signals
 * straight to view methods; log messages go to the view's debugLogPanelOrg. On remove it stops
 * logging first and then unsubscribes the same delegates. Setup runs the view's Setup and then
 * hides it, and start initializes it.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// DebugCommandsViewMediator class.
	/// </summary>
	public class DebugCommandsViewMediator : strange.extensions.mediation.impl.EventMediator
	{
	    #region Properties
	    [Inject]
		public DebugCommandsView view { get; set; }
		
        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
		public StartSignal readySignal { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public ShowDebugCommandsViewSignal<NoParams> showViewSignal { get; set; }

        [Inject]
        public ApplicationIsQuittingSignal applicationIsQuittingSignal { get; set; }

        [Inject]
        public LogMessageSignal<LogType,string> logMessageSignal { get; set; }

        [Inject]
        public ShowDebugLogSignal showDebugLogSignal { get; set; }
	    #endregion

	    #region MonoBehaviour Methods
	    public override void OnRegister()
		{
            setupSignal.AddListener (OnSetupDetected);
            readySignal.AddListener (OnStartDetected);
            showViewSignal.AddListener(view.Show);
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
            applicationIsQuittingSignal.AddListener(view.StopLogging);
            // The panel reference is read at this point, and OnRemove reads it again, so both must
            // give the same panel instance for the delegate to match and be detached.
            logMessageSignal.AddListener(view.debugLogPanelOrg.HandleLog);
            showDebugLogSignal.AddListener(view.OnShowDebugLogSignal);
		}

		public override void OnRemove()
		{
			// Logging is stopped here as well as on the quit signal, so it also ends when the
			// mediator is torn down while the application keeps running.
			view.StopLogging ();
			// Each RemoveListener must name the same target and method as its AddListener, or the
			// old subscription stays attached.
			setupSignal.RemoveListener (OnSetupDetected);
            readySignal.RemoveListener (OnStartDetected);
            showViewSignal.RemoveListener(view.Show);
            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
            applicationIsQuittingSignal.RemoveListener(view.StopLogging);
            logMessageSignal.RemoveListener(view.debugLogPanelOrg.HandleLog);
            showDebugLogSignal.RemoveListener(view.OnShowDebugLogSignal);
        }
	    #endregion

	    #region Signal Methodsww
        protected void OnSetupDetected()
        {
            view.Setup ();
            if (view != null) 
            {
                view.Hide ();
            }
        }
		
		protected void OnStartDetected () 
		{
			if (view != null)
			{
				view.Init ();
			}
		}

        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
	    #endregion
	}
}
