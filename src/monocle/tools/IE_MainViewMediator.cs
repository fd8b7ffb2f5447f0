/*
 * Connects the injected main view to two signals. The start signal initializes and shows the view.
 * The show-main-view signal calls the view's Show directly with the dispatched params. The same
 * listeners added on register are removed on remove.
 */
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;


namespace jalvabex.prirovex.monocle.tools
{
    public class IE_MainViewMediator : EventMediator
    {
        [Inject]
        public IE_MainView view { get; set; }

        [Inject]
        public StartSignal startSignal { get; set; }
        [Inject]
        public IE_ShowMainViewSignal<IViewParams> showMainViewSignal { get; set; }
        
        public IE_MainViewMediator()
        {
        }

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
                // Show is called with null params here, while the signal path forwards whatever
                // params were dispatched.
                view.Show(null);
            }
        }
    }
}
