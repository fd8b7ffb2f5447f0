/*
 * Request body pairing an admin user name with a credentials string.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class AdminAuthRequest {
        public string adminUserName { get; set; }
        public string authCredentials { get; set; }
    }
}
