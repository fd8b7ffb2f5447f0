// Stand-in for the Adjust attribution SDK (com.adjust.sdk): the start configuration, kept as given.
using System;

namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        public string sceneName;

        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel logLevel;
        internal Action<string> logDelegate;
        internal Action<AdjustAttribution> attributionChangedDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel level)
        {
            logLevel = level;
        }

        public void setLogDelegate(Action<string> logDelegate, string sceneName = "Adjust")
        {
            // Unlike Vectrosity, which also destroys the line's object, this only clears the
            // caller's reference.
            this.logDelegate = logDelegate;
        }

        public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName = "Adjust")
        {
            this.attributionChangedDelegate = attributionChangedDelegate;
        }
    }
}
