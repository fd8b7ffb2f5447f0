/*
 * Connects the battle stage view to its injected signals. When registered, a setup signal hides
 * the view and a start signal initializes it, while FTUE highlight requests and player-model
 * updates go straight to view methods. When removed, the same four listeners are taken off again.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using System;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using Vectrosity;

namespace jalvabex.prirovex.monocle
{
	public class BattleStageViewMediator : EventMediator
	{
		[Inject]
		public BattleStageView view { get; set; }

		[Inject]
		public SetupSignal setupSignal { get; set;}
		[Inject]
		public StartSignal readySignal { get; set;}
		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }


		public override void OnRegister ()
		{
			setupSignal.AddListener (OnSetupDetected);
			readySignal.AddListener (OnStartDetected);
			tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
			playerModelUpdatedSignal.AddListener (view.OnPlayerModelUpdated);
		}
		
		/// <summary>
		/// Removes exactly the listeners added in OnRegister, so none of these signals calls into
		/// this view after the mediator is gone.
		/// </summary>
		public override void OnRemove ()
		{
			setupSignal.RemoveListener (OnSetupDetected);
			readySignal.RemoveListener (OnStartDetected);
			tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
			playerModelUpdatedSignal.RemoveListener (view.OnPlayerModelUpdated);
		}

		/// <summary>
		/// The null check lets a setup signal that arrives when no view is injected do nothing
		/// instead of throwing.
		/// </summary>
		protected void OnSetupDetected()
		{
			if(view != null)
			{
				view.Hide();
			}
		}

		protected void OnStartDetected()
		{
			if(view != null)
			{
				view.Init ();
			}
		}

		protected void OnPlayerModelUpdated()
		{
			view.OnPlayerModelUpdated ();
		}
	}
}
