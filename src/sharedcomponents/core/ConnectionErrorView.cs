/*
 * Shows one error popup for four cases: lost connection, expired session, maintenance and forced
 * upgrade. It fills the title, description and button labels from localization keys. Each Show
 * method activates the object, shows the debug button only when the debug panel setting is on, and
 * decides what the retry button will do. The retry button either runs a stored callback or
 * dispatches the client restart signal.
 */
using jalvabex.prirovex.monocle;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.sharedcomponents.core
{
	public class ConnectionErrorView : View
	{

		#region Injections

		[Inject]
		public RestartClientSignal restartClientSignal { get; set; }

		[Inject]
		public ShowDebugLogSignal showDebugLogSignal { get; set; }

		[Inject]
		public FtueManagerService ftueManagerService { get; set; }

		[Inject]
		public GameConfigurationService gameConfigurationService { get; set; }

		[Inject]
		public ShowHidingPanelPopupSignal<bool> showHidingPanelPopupSignal { get; set; }

		#endregion
		#region Editor variables

		[SerializeField]
		private TMP_Text descriptionLabel;

		[SerializeField]
		private TMP_Text titleLabel;

		[SerializeField]
		private TMP_Text buttonLabel;

		[SerializeField]
		private Button debugButton;

		#endregion

		#region Private members

		/// <summary>
		/// Null makes the retry button restart the client. Only the forced upgrade case sets it,
		/// and every other Show method clears it so an earlier upgrade callback cannot fire.
		/// </summary>
		System.Action closeCallback;

        #endregion

        #region Public members

		public void ShowConnectionError()
		{
			gameObject.SetActive (true);
			// Only the connection error case dispatches this popup signal and the FTUE navigation
			// trigger.
			showHidingPanelPopupSignal.Dispatch (true);
			titleLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Error.Error");
			descriptionLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Error.Connection");
			buttonLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Error.Retry");
			debugButton.gameObject.SetActive (gameConfigurationService.IsDebugPanelEnabled ());
			closeCallback = null;

			ftueManagerService.SendTriggerForFtue (FtueSequenceData.TriggerNames.AnyNavigationEvent);
		}

		public void ShowSessionExpiredError()
		{
			gameObject.SetActive (true);
			titleLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Error.Error");
			descriptionLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Error.SessionExpired");
			buttonLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Error.Retry");			
			debugButton.gameObject.SetActive (gameConfigurationService.IsDebugPanelEnabled ());
			closeCallback = null;
		}

		public void ShowMaintenanceModeError()
		{
			gameObject.SetActive (true);
			titleLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Error.Error");
			descriptionLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Admin.Maint");
			buttonLabel.text = LocalizationManager.GetInstance ().GetString ("kLang_Error.Retry");			
			debugButton.gameObject.SetActive (gameConfigurationService.IsDebugPanelEnabled ());
			closeCallback = null;
		}

		public void ShowForcedUpgradeError(System.Action callback)
        {
			gameObject.SetActive (true);
			
			titleLabel.text = LocalizationManager.GetInstance().GetString("kLang_Error.NewVersionRequired.Title");
			descriptionLabel.text = LocalizationManager.GetInstance().GetString("kLang_Error.NewVersionRequired.Text");
			buttonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Error.NewVersionRequired.Button");
			debugButton.gameObject.SetActive(gameConfigurationService.IsDebugPanelEnabled());
			closeCallback = callback;
		}

		#endregion

		#region Predefined event methods

		/// <summary>
		/// Click handler for the retry button
		/// </summary>
		public void OnRetryButton ()
		{
			if (closeCallback != null) {
				closeCallback ();
			} else {
				restartClientSignal.Dispatch ();
			}
		}

		/// <summary>
		/// Occurs when user taps the debug log button.
		/// </summary>
		public void OnDebugLogButton ()
		{
			// Hides the popup before the debug log opens; it appears again only on a later Show
			// call.
			gameObject.SetActive (false);
			showDebugLogSignal.Dispatch ();
		}

		#endregion
	}
}
