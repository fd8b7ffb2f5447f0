// Stand-in for the Adjust attribution SDK (com.adjust.sdk): accepts start, enable and events and sends
// nothing; with nothing sent no attribution ever arrives, so the attribution callback is not called. The
// config's log delegate hears what the SDK did (at Verbose).
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        private static bool enabled = true;
        private static AdjustConfig config;
        private static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

        public static void setEnabled(bool enable)
        {
            enabled = enable;
            Log(enable ? "SDK enabled" : "SDK disabled");
        }

        public static void start(AdjustConfig adjustConfig)
        {
            config = adjustConfig;
            Log(string.Format("Started ({0}, app token {1}); nothing is sent", adjustConfig.environment, adjustConfig.appToken));
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (!enabled || config == null) return;
            trackedEvents.Add(adjustEvent);
            Log(string.Format("Event {0} recorded, not sent", adjustEvent.eventToken));
        }

        private static void Log(string message)
        {
            if (config != null && config.logDelegate != null && config.logLevel == AdjustLogLevel.Verbose)
            {
                config.logDelegate(message);
            }
        }
    }
}
