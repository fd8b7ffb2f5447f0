using System;
using System.Collections.Generic;

using UnityEngine;

using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {

    /// <summary>
    /// Default analytics service: it records the user id and answers every request without a
    /// backend.
    /// </summary>
    public abstract class BaseAnalyticsService : IAnalyticsService {
        public BaseAnalyticsService() {
            // Created here so listeners can attach before Init is called.
            IsInitComplete = new Signal();

            isInitialized = false;
        }

        public Signal IsInitComplete {
            get;
            set;
        }

        protected bool isInitialized { get; set; }

        public enum COMMANDS {
            RECORD_EVENT
        }

        public string AnalyticsUserID {
            get;
            private set;
        }

        public virtual void Stop() {
            //This method is intentionally empty
        }

        public virtual void Init(string userID, DeltaDNAInfo info = null) {
            AnalyticsUserID = userID;
        }

        public virtual PlatformType getPlatform() {
            return PlatformType.UNKNOWN;
        }

        /// <summary>
        /// Requests a server configured parameterized offer for an Request
        /// Game Engagement and returns the parameters for the offer.
        /// </summary>
        public virtual void RequestEngagement(string decisionPoint,
            Action<Dictionary<string, object>> onEngagementReceived) {
            // Answers with an empty dictionary; a null callback is skipped.
            if (onEngagementReceived != null) onEngagementReceived(new Dictionary<string, object>());
        }

        public virtual void UpdatePushToken (string token) {
            //This method is intentionally empty
        }

        public virtual void RecordPushNotification(Dictionary<string, object> payload) {
            //This method is intentionally empty
        }
    }
}
