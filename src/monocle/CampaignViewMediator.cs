/*
 * Connects the campaign view to app-wide signals: the setup signal hides the view, the start
 * signal initialises it, and highlight and player-model updates go straight to the view's own
 * handlers. OnRegister subscribes and OnRemove unsubscribes the same delegates, so a removed
 * mediator stops driving its view.
 */
using UnityEngine;
using strange;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
	{
	public class CampaignViewMediator : EventMediator
		{
	
		public CampaignViewMediator () : base ()
			{
			}

		// MediationBase overrides

		override public void OnRegister ()
			{
			// Setup and start go through local handlers so a null view is skipped rather than
			// dereferenced.
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);

			tellFtuePopupViewAboutHighlightElementSignal.AddListener (view.FtueNeedsHighlightElement);
			playerModelUpdatedSignal.AddListener (view.OnPlayerModelUpdated);
			}

		//End OnRegister    
 
		override public void OnRemove ()
			{
			// Each listener must match the one added in OnRegister, or the signal keeps a
			// reference to this view after removal.
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
			playerModelUpdatedSignal.RemoveListener (view.OnPlayerModelUpdated);
			}

		[Inject]
		public CampaignView view{ get; set;}

		[Inject]
		public SetupSignal setupSignal { get; set; }

		[Inject]
		public StartSignal readySignal { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal {get; set;}

		[Inject]
		public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight,System.Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal {get; set;}


		/// <summary>
		/// Setup hides the view; it stays hidden until the start signal initialises it.
		/// </summary>
		protected void OnSetupDetected()
			{
			if (view != null) {
				view.Hide ();
			}
			}    
	 

		protected void OnStartDetected()
			{
			if (view != null) {
				view.Init ();
			}
			}
		}
	}
