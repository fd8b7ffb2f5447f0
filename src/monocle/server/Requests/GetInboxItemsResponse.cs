/*
 * Returns the player's inbox items as a list that stays null until set.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetInboxItemsResponse : BaseResponse {
		public List<InboxItemInfo> inboxItems { get; set; }
	}
}
