using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Caller must have <see cref="Role.MONOCLE_ADMIN"/> to invoke this operation.
	/// 
	/// A request to create a single message player inbox item.
	/// </summary>
	public class DebugCreateInboxItemRequest {
		/// <summary>
		/// Same as AdminCreateInboxItemRequest but with no recipient list.
		/// </summary>
		public InboxItemInfo item { get; set; }
		public bool isGlobalItem { get; set; }
		public int? durationHours { get; set; }
	}
}
