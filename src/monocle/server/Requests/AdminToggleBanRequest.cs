/*
 * Maps each key to the ban status the caller expects it to have now.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class AdminToggleBanRequest {
        public Dictionary<string, bool> expectedCurrentBanStatus;
    }
}
