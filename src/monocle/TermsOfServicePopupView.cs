/*
 * Presents a terms-of-service popup that records analytics events, stores the player's acceptance
 * and opens the EULA or privacy policy links. Show plays a sound, activates the popup and records
 * a "eulaShown" event. OnAcceptButton stores the acceptance flag in PlayerPrefs, dispatches the
 * confirm signal, records two acceptance events and then hides the popup. The EULA and privacy
 * buttons open a URL only when the rules service returns a non-empty one. Every analytics call
 * uses the same pair of static no-op handlers, so neither a result nor an error changes what the
 * popup does.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class TermsOfServicePopupView : View
    {
        [Inject]
        public GameRulesService gameRulesService { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public NavBackButtonTriggered<bool> navBackButtonTriggered {get; set;}

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public ILocalConfigService localConfService { get; set; }

        [Inject]
        public GameConfigurationService gameConfigurationService {get; set;}

        [Inject]
        public ShowDebugCommandsViewSignal<NoParams> showDebugCommandsViewSignal {get; set;}

        [Inject]
        public PlayerRulesService playerRulesService {get; set;}

        [Inject]
        public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal {get; set;}

        [Inject]
        public ConfirmTermsOfServiceSignal confirmTermsOfServiceSignal {get; set;}

        [Inject]
        public ICSService csService {get; set;}
        
        [Inject]
        public TimeService timeService {get; set;}

        public virtual void Init()
        {
        }

        public void Show()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            gameObject.SetActive(true);

            // The event is sent with an empty parameter list and a time read from timeService.s;
            // both the success and the error go to the no-op handlers below.
            serverService.GetServerManager().RecordAnalytics(
                "eulaShown",
                timeService.s.time,
                new List<object>(),
                analyticsStatResultHandle,
                analyticsStatErrorHandle);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnAcceptButton()
        {
            // The flag is written before the signal dispatch and the analytics calls, so the
            // stored value does not depend on what those calls return.
            PlayerPrefs.SetInt("TOS_AGREEMENT_KEY", 1);
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
            confirmTermsOfServiceSignal.Dispatch();

            // Acceptance is recorded as two separate events, "termsOfService" and
            // "eulaCompliance", each with its own empty parameter list.
            serverService.GetServerManager().RecordAnalytics(
                "termsOfService",
                timeService.s.time,
                new List<object>(),
                analyticsStatResultHandle,
                analyticsStatErrorHandle);

            serverService.GetServerManager().RecordAnalytics(
                "eulaCompliance",
                timeService.s.time,
                new List<object>(),
                analyticsStatResultHandle,
                analyticsStatErrorHandle);

            // Hiding comes last, after the signal has been dispatched and both events have been
            // sent.
            Hide();
        }

        public void OnEulaButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            string url = gameRulesService.GetEulaUrl();
            // When the URL is null or empty, the click sound still plays but nothing opens.
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        public void OnPrivacyPolicyButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            string url = gameRulesService.GetPrivacyPolicyUrl();
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// These handlers are static, so a single instance of each is shared by every
        /// RecordAnalytics call in this class.
        /// </summary>
        private static Action analyticsStatResultHandle = delegate()
        {
            // do nothing, we are firing and forgetting about analytics
        };
        private static ServerManager.ErrorResponseHandler analyticsStatErrorHandle = delegate(string err, ErrorResponse handle)
        {
            // do nothing, we are firing and forgetting about analytics
        };
    }
}
