/*
 * Starts the startup services and tracks them as a list of four milestones. Each completion
 * removes one milestone, adds a quarter to the progress value and dispatches it. The command,
 * retained in Execute, releases itself once the list is empty. StartSignal fires as Execute ends,
 * whether or not every completion has arrived.
 */
using System.Collections.Generic;

using strange.extensions.command.impl;
using strange.extensions.signal.impl;

using UnityEngine;
using jalvabex.prirovex.monocle;
using System.Timers;
using UnityEngine.UI;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class SetupGameCommand : Command {
        [Inject]
        public ICSService csService { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        protected System.Timers.Timer    aTimer;

        protected UpdateProgressBarSignal<float, string> updateSignal;

        protected int totalNumberOfMilestones;
        protected float step;

        protected List<string> milestones = new List<string>();

        /// <summary>
        /// Static: shared by all instances of this command and never reset by Execute.
        /// </summary>
        protected static float v = 0;

        public override void Execute () {
            // Keeps the command alive after Execute returns, until NotifyAll calls Release.
            Retain();

            Debug.Log("Initialize all services here");

            milestones.Add(GameConstants.CUSTOMER_SERVICE_INIT);
            milestones.Add(GameConstants.ANALYTICS_INIT);
            milestones.Add(GameConstants.REVENUE_RECOGNITION_INIT);
            milestones.Add(GameConstants.CARD_ASSET_BUNDLES_INIT);

            totalNumberOfMilestones = milestones.Count;
            // With four milestones, step is 0.25, so starting from zero v goes 0.25, 0.5, 0.75,
            // 1.0.
            step = 1.0f/ milestones.Count;

            updateSignal = injectionBinder.GetInstance<UpdateProgressBarSignal<float, string>>();

            InitCS();
            InitAnalytics();
            InitRevenueRecognition();
            LoadAssetBundles();

            OnReady();
        }

        public void NotifyAll() {
            // Called after each removal; it releases only when the last milestone is gone, in
            // whatever order they complete.
            if (milestones.Count == 0) Release();
        }
            
        protected void OnReady() {
            Debug.Log("Game is ready");

            StartSignal signal = injectionBinder.GetInstance<StartSignal>();
            signal.Dispatch();
        }

        protected void InitCS() {
            // Listening before Init means a completion dispatched inside Init is still counted.
            csService.IsInitComplete.AddListener(OnCSInitialized);
            csService.Init();
        }

        protected void OnCSInitialized() {
            // Unsubscribing stops a later dispatch of the shared signal from adding progress
            // twice.
            csService.IsInitComplete.RemoveListener(OnCSInitialized);
            milestones.Remove(GameConstants.CUSTOMER_SERVICE_INIT);
            UpdateProgressBar();
        }

        protected void InitAnalytics() {
            analyticsService.IsInitComplete.AddListener(OnAnalyticsInitialized);
            // With null info, DeltaDNAService as bound in the initializer dispatches completion
            // inside Init without starting the SDK.
            analyticsService.Init(null);
        }

        protected void OnAnalyticsInitialized() {
            analyticsService.IsInitComplete.RemoveListener(OnAnalyticsInitialized);
            milestones.Remove(GameConstants.ANALYTICS_INIT);
            UpdateProgressBar();
        }

        protected void InitRevenueRecognition() {
            milestones.Remove(GameConstants.REVENUE_RECOGNITION_INIT);
            UpdateProgressBar();
        }

        protected void LoadAssetBundles() {
            milestones.Remove(GameConstants.CARD_ASSET_BUNDLES_INIT);
            UpdateProgressBar();
        }

        protected void UpdateProgressBar() {
            v += step;
            updateSignal.Dispatch(v, string.Empty);
            NotifyAll();
        }
    }
}
