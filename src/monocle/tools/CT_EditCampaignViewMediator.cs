/*
 * Ties the campaign editing view to the start signal. OnRegister subscribes and OnRemove
 * unsubscribes the same handler. When the signal fires, the view is initialised and then hidden,
 * so it is ready but not visible.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_EditCampaignViewMediator:EventMediator
    {
        [Inject] public CT_EditCampaignView view { get; set; }
        [Inject] public	SetupSignal setupSignal { get; set; }	
        [Inject] public StartSignal readySignal { get; set; }	

		public CT_EditCampaignViewMediator()
        {
		}
		
		public override void OnRegister ()
		{
            this.readySignal.AddListener(OnStartDetected);
		}
		
		public override void OnRemove ()
		{
			this.readySignal.RemoveListener(OnStartDetected);
		}

        /// <summary>
        /// Does nothing if no view was injected. Init runs before Hide so the view is set up while
        /// hidden.
        /// </summary>
        protected void OnStartDetected()
        {
            if (this.view != null)
            {
                view.Init();
                view.Hide();
            }
        }
       
	}
}
