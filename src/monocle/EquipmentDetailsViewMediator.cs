/*
 * Connects an EquipmentDetailsView to signals. Setup hides the view and start initializes it, both
 * behind a null check, while player-model updates and FTUE highlight requests go straight to view
 * methods. OnRemove detaches exactly the delegates that OnRegister attaches, so the two lists must
 * stay in step.
 */
using System;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// EquipmentDetailsView class.
	/// </summary>
	public class EquipmentDetailsViewMediator : strange.extensions.mediation.impl.EventMediator
	{
		#region Properties
		[Inject]
		public EquipmentDetailsView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
		public StartSignal readySignal { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        /// <summary>
        /// The signal carries a highlight step and an Action that takes that step, which matches
        /// the two-argument view handler attached in OnRegister.
        /// </summary>
        [Inject]
        public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }
		#endregion

		#region MonoBehaviour Methods
		public override void OnRegister()
		{
            setupSignal.AddListener (OnSetupDetected);
            readySignal.AddListener (OnStartDetected);
            // These delegates are bound to the view instance held at registration time, and
            // OnRemove needs that same instance to unsubscribe them.
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
            tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
		}

		public override void OnRemove()
		{
			setupSignal.RemoveListener (OnSetupDetected);
            readySignal.RemoveListener (OnStartDetected);
            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
            tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
		}
		#endregion

        #region Signal Methods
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

        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
        #endregion
	}
}
