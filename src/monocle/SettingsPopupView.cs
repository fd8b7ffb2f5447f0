/*
 * Runs the settings popup: language choice, music and sound toggles, version labels, platform
 * sign-out, help, credits, legal links and a debug entry. Show must run each time the popup opens,
 * because it reloads the enabled/disabled label strings and rebuilds the language dropdown. After
 * that, button handlers act directly on the audio manager, localization manager and injected
 * services, and Update keeps the version text and the sign-out button in step with the server and
 * sign-in state every frame. The allowLanguageDropdownCallback flag links Show and
 * OnNewLanguageSelected, so that filling and selecting the dropdown in code does not count as a
 * user choice.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server.Requests;
using System;

namespace jalvabex.prirovex.monocle
{
    public class SettingsPopupView : View
    {
        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public RestartClientSignal restartClientSignal { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public ILocalConfigService localConfService {get; set; }

		[Inject]
		public GameConfigurationService gameConfigurationService {get; set; }

		[Inject]
		public ShowDebugCommandsViewSignal<NoParams> showDebugCommandsViewSignal { get; set; }

		[Inject]
		public RotateCharacterRenderViewSignal<float> rotateCharacterRenderViewSignal { get; set; }

		[Inject]
		public PlayerRulesService playerRulesService {get;set;}

		[Inject]
		public GameRulesService gameRulesService {get;set;}

		[Inject]
		public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal {get;set;}

		[Inject]
		public ICSService csService {get;set;}

		[Inject]
		public CardDefinitionService cardDefinitionService {get;set;}

		[Inject]
		public NativePlatformAuthService nativePlatformAuthService {get;set;}

        [Inject]
        public ShowCharacterRenderViewSignal<CharacterRenderViewParams> showCharacterRenderViewSignal { get; set; }

        [SerializeField]
        private TMP_Dropdown languageDropdown;

        [SerializeField]
        private TMP_Text soundFXButtonLabel;

        [SerializeField]
        private TMP_Text musicButtonLabel;

        [SerializeField]
        private TMP_Text versionLabel;

        [SerializeField]
		private Button logOutOfGoogleButton;

		[SerializeField]
		private TMP_Text gameVersionLabel;

		[SerializeField]
		private CreditsPanelOrg creditsPanelOrg;

		[SerializeField]
		private ButtonBadgeOrg helpBadge;

		/// <summary>
		/// Localized label texts for the music and sound buttons; they are filled in Show and read
		/// by UpdateMusicButtonText and UpdateSfxButtonText.
		/// </summary>
		protected string optionEnabled;
		protected string optionDisabled;

		/// <summary>
		/// Stays false while Show rebuilds and selects the dropdown options, so
		/// OnNewLanguageSelected ignores those changes. It becomes true only at the end of Show.
		/// </summary>
		private bool allowLanguageDropdownCallback = false;

		public virtual void Init()
		{
		}

		/// <summary>
		/// Runs every frame while the popup is active, so the server version text is re-read
		/// continuously rather than once in Show.
		/// </summary>
		void Update () {
			if (versionLabel) {
                versionLabel.text = serverService.GetServerManager().GetVersion();
			}

			if (Input.GetKey(KeyCode.Escape))
			{
				OnCloseButton();
			}

			#region log out

			// The sign-out button is shown only while the native platform reports a signed-in
			// user. SetActive is called only when the visible state differs from the sign-in
			// state.
			if(nativePlatformAuthService.util.IsAuthenticated())
			{
				if(!logOutOfGoogleButton.IsActive())
				{
					logOutOfGoogleButton.gameObject.SetActive(true);
				}
			}
			else
			{
				if(logOutOfGoogleButton.IsActive())
				{
					logOutOfGoogleButton.gameObject.SetActive(false);
				}
			}
			#endregion
		}

		public void Show()
		{

			// These must be loaded before the UpdateMusicButtonText and UpdateSfxButtonText calls
			// below, which copy them into the labels.
			optionEnabled = LocalizationManager.GetInstance().GetString("kLang_Settings.OptionEnabled");
			optionDisabled = LocalizationManager.GetInstance().GetString("kLang_Settings.OptionDisabled");


            gameObject.SetActive(true);
			// The options are cleared and re-added on every Show, so repeated opens do not pile up
			// duplicate languages.
			languageDropdown.options.Clear();
			creditsPanelOrg.Hide();
			allowLanguageDropdownCallback = false;

			List<string> languagesList = LocalizationManager.GetInstance().GetSupportedLanguages();
			// The "none" entry stays in the list only when the debug panel is enabled.
			if (!gameConfigurationService.IsDebugPanelEnabled())
			{
				languagesList.Remove("none");
			}

			for (int i=0;i<languagesList.Count;i++)
			{
				string lang = languagesList[i];
				TMP_Dropdown.OptionData tmpData = new TMP_Dropdown.OptionData();
				// Codes are shown uppercased; OnNewLanguageSelected lowercases the label to get
				// the code back, e.g. "en" appears as "EN" and is turned back into "en".
				tmpData.text = lang.ToUpper();
				languageDropdown.options.Add(tmpData);
				// The dropdown index follows the list index, so the matching position is selected.
				// If no entry matches the desired code, the dropdown keeps its previous value.
				if (lang.Equals(LocalizationManager.GetInstance().GetDesiredLanguageCode()))
				{
					languageDropdown.value = i;
				}
			}

			gameVersionLabel.text = LocalizationManager.GetInstance().GetString("kLang_Settings.Version", new List<string>{Application.version});

			languageDropdown.RefreshShownValue();

			// The help badge appears only while the support service reports an unread response;
			// OnHelpButton hides it.
			helpBadge.gameObject.SetActive(csService.HasUnreadResponse());

			UpdateMusicButtonText(AudioManager.GetInstance().IsMusicEnabled());
			UpdateSfxButtonText(AudioManager.GetInstance().IsSfxEnabled());

			allowLanguageDropdownCallback = true;
		}

		public void Hide()
		{
            gameObject.SetActive(false);
		}

		public void OnCloseButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			Hide();
		}

		public void OnCloseCreditsButton()
		{
			creditsPanelOrg.Hide();
		}

		/// <summary>
		/// The selected label is lowercased and passed to SetDesiredLanguageCode. The client
		/// restart is dispatched only when that call returns true.
		/// </summary>
		public void OnNewLanguageSelected()
		{
			if (!allowLanguageDropdownCallback)
			{
				return;
			}

			string newLang = languageDropdown.options[languageDropdown.value].text.ToLower();
			if (LocalizationManager.GetInstance().SetDesiredLanguageCode(newLang)) {
				restartClientSignal.Dispatch();
			}
			languageDropdown.RefreshShownValue();
		}

		public void UpdateMusicButtonText(bool enabled)
		{
			if(enabled)
			{
				musicButtonLabel.text = optionEnabled;
			}
			else
			{
				musicButtonLabel.text = optionDisabled;
			}
		}

		public void UpdateSfxButtonText(bool enabled)
		{
			if(enabled)
			{
				soundFXButtonLabel.text = optionEnabled;
			}
			else
			{
				soundFXButtonLabel.text = optionDisabled;
			}
		}

		/// <summary>
		/// Builds a two-choice confirmation popup with hard-coded English title and description;
		/// the confirm button runs the given action.
		/// </summary>
		private void WorkUnlinkProcess(string message, System.Action action)
		{
			Panel2ChoiceInfo _popup2 = new Panel2ChoiceInfo();
			_popup2.titleText = "Delete Account?";
			_popup2.descriptionText = "Are you sure you want to unlink this account?";
			_popup2.option2ButtonCallback = action;
			_popup2.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
			showPopup2Signal.Dispatch(_popup2);
		}

		public void OnToggleMusicButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			// The label is refreshed from the audio manager's state after toggling, not by
			// flipping a local value, so it always shows what the manager reports.
			AudioManager.GetInstance().ToggleMusicEnabled();
			UpdateMusicButtonText(AudioManager.GetInstance().IsMusicEnabled());
		}

		public void OnToggleSFXButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			AudioManager.GetInstance().ToggleSFXEnabled();
			UpdateSfxButtonText(AudioManager.GetInstance().IsSfxEnabled());
		}

		public void OnLogOutGPGSButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			Debug.Log("OnLogOutGPGSButton");
			nativePlatformAuthService.util.LogOut();
		}

		public void OnPlayerModelUpdated()
		{
		}

		public void OnCreditsButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			creditsPanelOrg.Show(this);
		}

		public void OnEulaButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			 // Each link handler opens the configured URL only when it is non-empty; otherwise the
			 // click plays its sound and does nothing else.
			 string _value = gameRulesService.GetEulaUrl();

			if(!string.IsNullOrEmpty(_value))
			{
                Application.OpenURL(_value);
			}
		}

		public void OnTrusteButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			string _value = gameRulesService.GetTrusteUrl();

           if(!string.IsNullOrEmpty(_value))
			{
				Application.OpenURL(_value);
			}
		}

		public void OnInfoLinkButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			string _value = gameRulesService.GetJalvabexUrl();

			if(!string.IsNullOrEmpty(_value))
			{
				Application.OpenURL(_value);
			}
		}

		public void OnPrivacyPolicyButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			string _value = gameRulesService.GetPrivacyPolicyUrl();

			if(!string.IsNullOrEmpty(_value))
			{
				Application.OpenURL(_value);
			}
		}
		public void OnHelpButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			helpBadge.gameObject.SetActive(false);
			// Opening the FAQ clears the unread badge at once, without waiting for the support
			// service to change its unread state.
			csService.ShowFAQ(playerService.playerModel as DefaultPlayerModel);
		}



		
		/// <summary>
		/// Runs only when the debug panel is enabled. It dispatches the debug view signal with no
		/// parameters and then hides this popup.
		/// </summary>
		public void OnDebugButton()
		{
			if (gameConfigurationService.IsDebugPanelEnabled())
			{
				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
				showDebugCommandsViewSignal.Dispatch(null);
				Hide();
			}
		}
					
	}
}
