/*
 * Attaches the view's own methods as listeners, so each show signal's payload goes straight to the
 * matching PopupManagerView method with no logic in between. Setup and start go through the two
 * handlers below, which check the view first. OnRegister and OnRemove must stay in step, because a
 * listener left behind would keep calling a removed view.
 */
using System;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	/// <summary>
	/// Connects the popup signals to the popup manager view for as long as the view is
	/// registered. Setup closes every popup and start initialises the view.
	/// </summary>
	public class PopupManagerViewMediator : EventMediator
	{
		[Inject] public PopupManagerView view { get; set; }
		[Inject] public SetupSignal setupSignal { get; set; }
		[Inject] public StartSignal readySignal { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
		[Inject] public ShowSimpleMessagePopupSignal<PanelSimpleMessageOrgParams> showSimpleMessagePopupSignal { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject] public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal { get; set; }
		[Inject] public ShowPopupTextInputSignal<PanelTextInputParams> showPopupTextInputSignal { get; set; }
		[Inject] public ShowPopupFtueSignal<string> showPopupFtueSignal { get; set; }
		[Inject] public ShowPopupAccountConflict<AccountConflictParams> showPopupAccountConflict { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public ShowNotificationsPopupSignal<Action> showNotificationsPopupSignal { get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			// Delegates built from the same method on the same object compare equal, so the ones
			// rebuilt in OnRemove match these only while view is the same instance.
			playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);

			showSimpleMessagePopupSignal.AddListener(view.ShowSimpleMessagePopup);
			showPopup1Signal.AddListener(view.ShowPopup1);
			showPopup2Signal.AddListener(view.ShowPopup2);
			showPopupTextInputSignal.AddListener(view.ShowTextInputPopup);
			showPopupFtueSignal.AddListener(view.ShowPopupFtue);
			showPopupAccountConflict.AddListener(view.ShowAccountConflict);
			showServerSyncPopupSignal.AddListener(view.ShowServerSyncPopup);
			showNotificationsPopupSignal.AddListener(view.ShowNotificationsPopup);
		}

		/// <summary>
		/// Removes exactly the listeners added in OnRegister.
		/// </summary>
		public override void OnRemove()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);

			showSimpleMessagePopupSignal.RemoveListener(view.ShowSimpleMessagePopup);
			showPopup1Signal.RemoveListener(view.ShowPopup1);
			showPopup2Signal.RemoveListener(view.ShowPopup2);
			showPopupTextInputSignal.RemoveListener(view.ShowTextInputPopup);
			showPopupFtueSignal.RemoveListener(view.ShowPopupFtue);
			showPopupAccountConflict.RemoveListener(view.ShowAccountConflict);
			showServerSyncPopupSignal.RemoveListener(view.ShowServerSyncPopup);
			showNotificationsPopupSignal.RemoveListener(view.ShowNotificationsPopup);
		}

		protected void OnSetupDetected()
		{
			// A null view is skipped, so a setup dispatch without a view does nothing.
			if (view != null)
			{
				view.HideAllPopups();
			}
		}

		protected void OnStartDetected()
		{
			if (view != null)
			{
				// Init runs on every start dispatch, not just the first, so a second start
				// initialises the view again.
				view.Init();
			}
		}
	}
}
