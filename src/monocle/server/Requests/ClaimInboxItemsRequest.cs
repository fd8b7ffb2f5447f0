using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Claims one or more <see cref="InboxItemInfo"/>
	/// </summary>
	public class ClaimInboxItemsRequest {
		/// <summary>
		/// Starts empty so IDs can be appended directly; duplicates are not filtered here.
		/// </summary>
		public List<string> inboxItemIds { get; set; }

		public ClaimInboxItemsRequest() {
			inboxItemIds = new List<string>();
		}
	}
}
