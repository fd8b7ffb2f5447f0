/*
 * Drives the guild management popup from shared signals: setup hides it, start initialises it,
 * player model updates refresh it, and the show signal opens it. OnRegister attaches these
 * listeners and OnRemove detaches the same four in matching pairs.
 */
using UnityEngine;

using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class ManageGuildPopupViewMediator : EventMediator
	{
        [Inject]
        public ManageGuildPopupView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public StartSignal readySignal { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public ShowManageGuildPopupViewSignal<jalvabex.prirovex.sharedcomponents.core.NoParams> showManageGuildPopupViewSignal { get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
            // Show receives the NoParams payload given at dispatch.
            showManageGuildPopupViewSignal.AddListener(view.Show);
        }
		
		public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
            showManageGuildPopupViewSignal.RemoveListener(view.Show);
        }

		/// <summary>
		/// Does nothing if the view is null when setup fires.
		/// </summary>
		protected void OnSetupDetected()
		{
            if (view != null)
            {
                view.Hide();
            }
		}

		/// <summary>
		/// Does nothing if the view is null when start fires.
		/// </summary>
		protected void OnStartDetected()
		{
            if (view != null)
            {
                view.Init();
            }
        }

        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
    }
}
