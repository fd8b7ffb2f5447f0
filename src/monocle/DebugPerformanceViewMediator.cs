/*
 * Connects a DebugPerformanceView to the setup and start signals. Setup hides the view and start
 * initializes it, and each is skipped when the view reference is null. OnRemove detaches the same
 * method groups that OnRegister attached, so the two lists have to change together.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// DebugPerformanceViewMediator class.
	/// </summary>
	public class DebugPerformanceViewMediator : strange.extensions.mediation.impl.EventMediator
	{
	    #region Properties
	    [Inject]
		public DebugPerformanceView view { get; set; }

		[Inject]
		public StartSignal readySignal { get; set; }
        [Inject]
        public SetupSignal setupSignal { get; set; }
		#endregion

	    #region MonoBehaviour Methods
	    public override void OnRegister()
		{
			setupSignal.AddListener	(OnSetupDetected);
			readySignal.AddListener	(OnStartDetected);
		}

		public override void OnRemove()
		{
			setupSignal.RemoveListener	(OnSetupDetected);
			readySignal.RemoveListener	(OnStartDetected);
		}
	    #endregion

	    #region Custom Methods
        protected void OnSetupDetected()
        {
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
	    #endregion
	}
}
