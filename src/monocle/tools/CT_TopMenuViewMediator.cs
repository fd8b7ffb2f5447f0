/*
 * Connects the top menu view to two signals. When the start signal fires, the view is initialised
 * and shown with no parameters. The show signal passes its IViewParams straight to the view's
 * Show. Each listener added in OnRegister is removed in OnRemove.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_TopMenuViewMediator:EventMediator
    {
        [Inject] public CT_TopMenuView view { get; set; }
        [Inject] public	StartSignal	startSignal	{ get; set; }	
        [Inject] public CT_ShowTopMenuViewSignal<IViewParams> showTopMenuViewSignal { get; set; }

		public CT_TopMenuViewMediator()
        {
		}
		
		public override void OnRegister ()
		{
            this.startSignal.AddListener(OnStartDetected);
            // The view's Show method itself is the listener, so it receives whatever parameters
            // the signal dispatches. OnRemove passes the same method to remove it.
            this.showTopMenuViewSignal.AddListener(view.Show);
		}
		
		public override void OnRemove ()
		{
			this.startSignal.RemoveListener(OnStartDetected);
            this.showTopMenuViewSignal.RemoveListener(view.Show);
		}

        protected void OnStartDetected()
        {
            if (this.view != null)
            {
                view.Init();
                // A null argument shows the menu without any view parameters.
                view.Show(null);
            }
        }
       
	}
}
