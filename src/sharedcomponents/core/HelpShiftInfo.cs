/*
 * Holds an API key, domain name and app ID as settable strings; HelpShiftJsonSerializer converts
 * it to and from JSON.
 */
namespace jalvabex.prirovex.sharedcomponents.core {
    public class HelpShiftInfo {
        public string apiKey {
            get;
            set;
        }

        public string domainName {
            get;
            set;
        }

        public string appID {
            get;
            set;
        }
    }
}
