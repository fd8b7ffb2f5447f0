using UnityEngine;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// View mediator for the collection itself.
	/// </summary>
	public class CollectionViewMediator : EventMediator
	{
		#region IMPLEMENTATION

		[Inject]
		public CollectionView view { get; set; }

		[Inject]
		public SetupSignal setupSignal { get; set; }

		[Inject]
		public StartSignal readySignal { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, System.Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener (OnSetupDetected);
			readySignal.AddListener (OnStartDetected);
			// The view's handler is subscribed directly, so OnPlayerModelUpdated below is not what
			// runs on a player model update.
			playerModelUpdatedSignal.AddListener (view.OnPlayerModelUpdated);
			tellFtuePopupViewAboutHighlightElementSignal.AddListener (view.FtueNeedsHighlightElement);
		}

		/// <summary>
		/// Each signal is null-checked because removal can happen without injection having filled
		/// every property.
		/// </summary>
		public override void OnRemove()
		{
			if(setupSignal != null)
				setupSignal.RemoveListener(OnSetupDetected);
			if(readySignal != null)
				readySignal.RemoveListener(OnStartDetected);
			if(playerModelUpdatedSignal != null)
				playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
			if(tellFtuePopupViewAboutHighlightElementSignal != null)
				tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
		}

		/// <summary>
		/// Initial hide of full collection view, so animating from mini is possible
		/// </summary>
		protected void OnSetupDetected()
		{
			// Hiding at setup lets the full view animate in from the mini view later.
			if (view != null)
				view.Hide ();
		}

		/// <summary>
		/// Initializes the view once the screen is ready
		/// </summary>
		protected void OnStartDetected()
		{
			if (view != null)
				view.Init ();
		}

		/// <summary>
		/// Potentially a new card has been added to the collection
		/// </summary>
		protected void OnPlayerModelUpdated()
		{
			// Unlike the other handlers this one has no null check on the view.
			view.OnPlayerModelUpdated ();
		}

		#endregion
	}
}
