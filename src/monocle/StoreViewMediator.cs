/*
 * Connects the store view to app-wide signals: setup hides it, start initialises it, FTUE
 * highlight requests go straight to the view, and player-model updates are passed on to it.
 * Listeners are added on register and removed on removal, with a null check on each signal there.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server.Requests;
using System;

namespace jalvabex.prirovex.monocle
{
	public class StoreViewMediator : EventMediator 
	{
		[Inject]
		public StoreView view {get;set;}

		[Inject]
		public SetupSignal setupSignal {get;set;}
		
		[Inject]
		public StartSignal readySignal {get;set;}

        [Inject]
        public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }


        public override void OnRegister()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
            playerModelUpdatedSignal.AddListener(OnPlayerModelUpdated);
        }
        public override void OnRemove()
		{
			if(setupSignal!=null) setupSignal.RemoveListener(OnSetupDetected);
			if(readySignal!=null) readySignal.RemoveListener(OnStartDetected);
			// Removal finds the delegate added in OnRegister because delegates for the same method
			// and target compare equal.
			if(tellFtuePopupViewAboutHighlightElementSignal!=null) tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
            if (playerModelUpdatedSignal != null) playerModelUpdatedSignal.RemoveListener(OnPlayerModelUpdated);
        }
        protected void OnSetupDetected()
		{
			if(view!=null)view.Hide();
		}
		protected void OnStartDetected()
		{
			if(view!=null)view.Init();
		}

        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
    }
}
