/*
 * Wraps the DeltaDNA SDK singleton as the analytics service. Until Init assigns delta,
 * UpdatePushToken and RecordPushNotification store their input; Init starts the SDK from a
 * DeltaDNAInfo and then replays what was stored. IsInitComplete is dispatched on every path
 * through Init, including null info and a thrown exception. RequestEngagement answers null unless
 * startup succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using strange.extensions.signal.impl;

using DeltaDNA;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents.core {

    public class DeltaDNAService : BaseAnalyticsService {
        public Signal<DeltaDNAInfo> onReadComplete = new Signal<DeltaDNAInfo>();

        DDNA delta;

        /// <summary>
        /// Only the latest token is kept; a second call before startup overwrites the first.
        /// </summary>
        private string queuedPushTokenUpdate;
        /// <summary>
        /// Replayed in arrival order once the SDK has started.
        /// </summary>
        private Queue<Dictionary<string, object>> queuedPushNotes = new Queue<Dictionary<string, object>>();

        public override void Stop() {
            base.Stop();
            if (delta != null) {
                delta.StopSDK();
            }
        }

        public override void Init(string userID, DeltaDNAInfo info) {
            base.Init(userID);

            // delta stays null on this path, so later push calls keep being queued.
            if (info == null) {
                Debug.Log("DeltaDNA service started with no ddna info");
                IsInitComplete.Dispatch();
                return;
            }

            try {
                delta = Singleton<DDNA>.Instance;
                delta.ClientVersion =  Application.version;
                delta.SetLoggingLevel(info.loggingLevel);

                delta.StartSDK(info.environmentKey, info.collectURL, info.engageURL, AnalyticsUserID);

                // Set only after StartSDK returns, so a failed start leaves RequestEngagement
                // answering null.
                isInitialized = true;

                Debug.Log("DeltaDNA Initialization Succeeded " + AnalyticsUserID + " -- ");

                // delta is assigned by now, so these calls forward to the SDK instead of queueing
                // again.
                if(queuedPushTokenUpdate != null) {
                    UpdatePushToken(queuedPushTokenUpdate);
                    queuedPushTokenUpdate = null;
                }

                while (queuedPushNotes.Count > 0) {
                    RecordPushNotification(queuedPushNotes.Dequeue());
                }

            } catch (Exception e) {
                Debug.LogError("DeltaDNA Initialization Failed" + e.StackTrace);
            }
                
            IsInitComplete.Dispatch();
        }

        public override void RequestEngagement(string decisionPoint, Action<Dictionary<string, object>> onEngagementReceived) {
            // isInitialized becomes true only once delta is set, so checking it first keeps
            // HasStarted from being read on null.
            if (!isInitialized || !delta.HasStarted) {
                Debug.LogWarningFormat("DeltaDNA not started but engagement requested for {0}", decisionPoint);
                onEngagementReceived(null);
                return;
            }

            Engagement engagement = new Engagement(decisionPoint);

            delta.RequestEngagement(
                engagement,
                delegate (Dictionary<string, object> response) {
                    if (response != null) {
                        object values;
                        // Only the parameters entry is passed on; if it is missing, TryGetValue
                        // leaves values null and the callback receives null.
                        response.TryGetValue("parameters", out values);
                        onEngagementReceived((Dictionary<string, object>)values);
                    } else {
                        Debug.LogWarningFormat("DeltaDNA has invalid response");
                        onEngagementReceived(null);
                    }
                });
        }

        public override void UpdatePushToken (string token) {
            if (delta != null) {
                delta.AndroidRegistrationID = token;
            } else {
                Debug.Log("DeltaDNAService - delta is not yet initialized, push token update will be queued.");
                queuedPushTokenUpdate = token;
            }
        }

        public override void RecordPushNotification(Dictionary<string, object> payload) {
            if(delta != null) {
                Debug.Log("DeltaDNAService - recording notificationOpened!");
                delta.RecordPushNotification(payload);
            } else {
                Debug.Log("DeltaDNAService - delta is not yet initialized, received push notification will be queued.");
                queuedPushNotes.Enqueue(payload);
            }
        }
    }
}
