/*
 * Shows the splash screen with version, legal text and a progress bar, and hands control onward
 * through a callback once loading is full and either three seconds have passed or the mouse button
 * was released. Show arms that callback and resets the timers. Update polls them each frame, fires
 * the callback once, and later hides and destroys the object once selfDestroy is set.
 * UpdateProgressBar feeds in progress and an optional wait log. Show and Hide each record an
 * analytics event, and the end event carries the shown time rounded up to whole seconds.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class SplashScreenView : strange.extensions.mediation.impl.View, IGameComponent<SplashScreenViewParams>, HideableGameComponent {
        /// <summary>
        /// Counted in unscaled seconds, so a changed Time.timeScale doesn't stretch or shorten it.
        /// </summary>
        private const float REQUIRED_WAIT_TIME = 3f;

        [SerializeField]
        private TMP_Text versionLabel;

        [SerializeField]
        private TMP_Text legalLabel;

        [SerializeField]
        private GameObject waitLogBackground;

        [SerializeField]
        private Text waitLogText;

        public ProgressBarHandler progressBar;
        private System.Action canGoPastSplashScreenCallback;
        
        /// <summary>
        /// waitedTime uses unscaled time and gates the callback, while timeShownInSeconds uses
        /// scaled deltaTime and is only reported to analytics.
        /// </summary>
        private float waitedTime = 0f;
        public float timeShownInSeconds = 0f;

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public TimeService timeService { get; set; }

        [Inject]
        public GameConfigurationService gameConfigurationService { get; set; }

        public bool selfDestroy { get; set; }

        private bool userPressed;

        protected override void Awake() {
            this.Init();
        }

        private void Update() {
            // Null means nothing is pending: either Show hasn't run yet or the callback has
            // already fired.
            if (this.canGoPastSplashScreenCallback != null) {
                // Checking for user input, break out of splashscreen as make shift "skip"
                if (Input.GetMouseButtonUp(0)) {
                    userPressed = true;
                }

                this.waitedTime += Time.unscaledDeltaTime;
                this.timeShownInSeconds += Time.deltaTime;

                if (this.progressBar.value >= 1.0f) {
                    if (this.waitedTime >= REQUIRED_WAIT_TIME || this.userPressed) {
                        Debug.Log("Splash Screen says game can start");

                        // The field is cleared before the call so the callback can't fire again on
                        // later frames, and a callback that calls Show again keeps the new
                        // callback it sets.
                        Action wasCallback = this.canGoPastSplashScreenCallback;
                        this.canGoPastSplashScreenCallback = null;
                        wasCallback();
                    }
                }
            }
            
            // Hide runs before Destroy because it only sends loadingScreenEnd while the object is
            // still active.
            if (this.selfDestroy) {
                this.Hide();
                Destroy(this.gameObject);
            }
        }

        public void UpdateProgressBar(float v, string waitLog) {
            if (this.gameConfigurationService.IsDebugPanelEnabled()) {
                this.waitLogBackground.SetActive(true);
            }

            this.versionLabel.text = serverService.GetServerManager().GetVersion();

            if (this.progressBar != null) {
                // Values outside the range are clamped, e.g. 1.2 becomes 1.0, which still meets
                // the full-bar check in Update.
                this.progressBar.value = Mathf.Clamp(v, 0.0f, 1.0f);
            }
            
            // A null or empty log keeps the previously shown text.
            if (!String.IsNullOrEmpty(waitLog)) {
                this.waitLogText.text = waitLog;
            }
        }

        public virtual void Init() {
        }

        public void Show(SplashScreenViewParams splashScreenViewParams) {
            this.gameObject.SetActive(true);
            this.waitLogBackground.SetActive(false);
            
            this.waitedTime = 0;
            this.canGoPastSplashScreenCallback = splashScreenViewParams.splashScreenRequirementsMetCallback;
            
            this.legalLabel.text = LocalizationManager.GetInstance().GetString("kLang_Settings.LegalLines");
            this.timeShownInSeconds = 0;
            
            serverService.GetServerManager().RecordAnalytics(
                "loadingScreenStart",
                timeService.s.time,
                new List<object> {
                    "loadType", "InitialLoad"
                },
                () => { },
                (err, errorResp) => {
                    Debug.LogError("RecordAnalytics failed: " + err + " " + errorResp.message);
                }
            );
        }

        public void Hide() {
            if (this.gameObject.activeSelf) {
                this.gameObject.SetActive(false);

                // Rounded up, so 2.1 seconds is reported as 3.
                var elapsedLoadingSeconds = (int) Math.Ceiling(this.timeShownInSeconds);
                
                serverService.GetServerManager().RecordAnalytics(
                    "loadingScreenEnd",
                    timeService.s.time,
                    new List<object> {
                        "loadType", "InitialLoad",
                        "elapsedLoadingSeconds", elapsedLoadingSeconds
                    },
                    () => { },
                    (err, errorResp) => {
                        Debug.LogError("RecordAnalytics failed: " + err + " " + errorResp.message);
                    }
                );
            }
        }

        public bool OnNavBackButtonTriggered() {
            return false;
        }
    }
}
