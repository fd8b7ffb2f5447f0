/*
 * Adds the admin's user name to the session and player IDs of AuthResponse.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class AdminAuthResponse : AuthResponse {
		public string adminUserName { get; set; }
	}
}
