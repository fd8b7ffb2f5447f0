/*
 * Holds the settings DeltaDNAService.Init uses: environmentKey, collectURL and engageURL go to
 * StartSDK, and loggingLevel goes to SetLoggingLevel. Init does not read engageTestURL.
 */
using System;
using DeltaDNA;

namespace jalvabex.prirovex.sharedcomponents.core {
    [Serializable()]
    public class DeltaDNAInfo {
        public string environmentKey {
            get;
            set;
        }

        public string collectURL {
            get;
            set;
        }

        public string engageURL {
            get;
            set;
        }

        public string engageTestURL {
            get;
            set;
        }

        public Logger.Level loggingLevel {
            get;
            set;
        }
    }
}
