using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Caller must have <see cref="Role.MONOCLE_ADMIN"/> to invoke this operation.
	/// 
	/// A request to create a single message player inbox item.  Provide a list of player IDs to which to deliver the
	/// item along with the message itself.
	/// </summary>
	public class AdminCreateInboxItemRequest {
		/// <summary>
		/// playerIDs lists the recipients; isGlobalItem and durationHours control wider delivery
		/// and expiry, with null meaning no set duration.
		/// </summary>
		public List<string> playerIDs { get; set; }
		public InboxItemInfo item { get; set; }
		public bool isGlobalItem { get; set; }
		public int? durationHours { get; set; }
	}
}
