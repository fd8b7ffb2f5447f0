// Stand-in for the DeltaDNA analytics SDK: starts and stops, keeps what it is given, and sends nothing.
// An engagement is answered at once with an empty "parameters" table (no campaign for that decision point).
using System;
using System.Collections.Generic;

namespace DeltaDNA
{
    /// <summary>
    /// Unlike the real SDK, which asks the engage service about the engagement's decision point,
    /// RequestEngagement here ignores its engagement argument and gives every decision point the
    /// same answer.
    /// </summary>
    public class DDNA
    {
        private Logger.Level loggingLevel = Logger.Level.WARNING;
        private string environmentKey;
        private string collectURL;
        private string engageURL;
        private string userID;
        private readonly List<Dictionary<string, object>> pushNotifications = new List<Dictionary<string, object>>();

        public string ClientVersion { get; set; }
        public string AndroidRegistrationID { get; set; }
        public bool HasStarted { get; private set; }

        public void SetLoggingLevel(Logger.Level level)
        {
            loggingLevel = level;
        }

        public void StartSDK(string envKey, string collectUrl, string engageUrl, string user)
        {
            environmentKey = envKey;
            collectURL = collectUrl;
            engageURL = engageUrl;
            userID = user;
            HasStarted = true;
        }

        public void StopSDK()
        {
            HasStarted = false;
        }

        public void RecordPushNotification(Dictionary<string, object> payload)
        {
            pushNotifications.Add(payload);
        }

        public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback)
        {
            if (callback == null) return;
            if (!HasStarted)
            {
                callback(null);
                return;
            }
            Dictionary<string, object> response = new Dictionary<string, object>();
            response["parameters"] = new Dictionary<string, object>();
            callback(response);
        }
    }
}
