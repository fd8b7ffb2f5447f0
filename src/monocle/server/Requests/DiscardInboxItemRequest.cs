using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Discards a single <see cref="InboxItemInfo"/>
	/// </summary>
	public class DiscardInboxItemRequest {
		/// <summary>
		/// Only one item per request, unlike ClaimInboxItemsRequest.
		/// </summary>
		public string inboxItemID { get; set; }
	}
}
