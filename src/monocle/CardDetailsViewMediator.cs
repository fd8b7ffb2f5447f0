/*
 * Connects CardDetailsView to the game's signals: setup hides the view, start initializes it,
 * player model updates and equipment stat changes refresh it, and FTUE highlight requests go
 * straight to the view's own handler. OnRegister adds each listener and OnRemove removes the same
 * ones, so the two lists must be changed together. CardDetailsViewParams carries the card list to
 * show and where in it to begin.
 */
namespace jalvabex.prirovex.monocle
{
	using strange.extensions.signal.impl;
	using strange.extensions.mediation.impl;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using jalvabex.prirovex.sharedcomponents.core;
	using TMPro;
	using jalvabex.prirovex.sharedcomponents.audiomanager;
	using strange.extensions.injector.api;

	public class CardDetailsViewParams : IViewParams
	{
		public int currentListIndex;				// used to establish initial point in list to show            
		public List<string> filteredCardList = new List<string>();     // device caches the list it is given
	}

	public class CardDetailsViewMediator : EventMediator
	{
		[Inject]
		public CardDetailsView view { get; set; }

		[Inject]
		public SetupSignal setupSignal { get; set; }

		[Inject]
		public StartSignal readySignal { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public ShowStatsOnEquipSignal<List<StatBoostDefinition>> showStatsOnEquipSignal { get; set; }

		[Inject]
		public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			playerModelUpdatedSignal.AddListener(OnPlayerModelUpdated);
			showStatsOnEquipSignal.AddListener(OnStatsOnEquipSignal);
			// The view's method is bound directly with no mediator wrapper, so OnRemove must pass
			// the same method group to detach it.
			tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
		}

		public override void OnRemove()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			playerModelUpdatedSignal.RemoveListener(OnPlayerModelUpdated);
			showStatsOnEquipSignal.RemoveListener(OnStatsOnEquipSignal);
			tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
		}

		protected void OnSetupDetected()
		{
			if (view != null) { 
				view.Hide();
			}
			//do any init that isn't heavily data dependent here
		}

		/// <summary>
		/// Data-dependent setup happens here through view.Init rather than in OnSetupDetected.
		/// </summary>
		protected void OnStartDetected()
		{
			if (view != null) {
				view.Init();
			}
		}

		protected void OnPlayerModelUpdated()
		{
			view.OnPlayerModelUpdated();
		}
		/// <summary>
		/// The list of changed stats is ignored; the view refreshes as a whole whatever changed.
		/// </summary>
		protected void OnStatsOnEquipSignal(List<StatBoostDefinition> statsChanged)
		{
			view.RefreshView();
		}
	}
}
