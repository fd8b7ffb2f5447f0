/*
 * Carries one inbox message: localization keys and parameter lists for title, body and sender,
 * item, card and action attachments, a posted date and an optional expiry date.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class InboxItemInfo {
		public string itemID { get; set; }
		public string titleTextLocKey { get; set; }
		public List<string> titleTextLocParams { get; set; }
		public string bodyTextLocKey { get; set; }
		public List<string> bodyTextLocParams { get; set; }
		public string senderLocKey { get; set; }
		public List<string> senderLocParams { get; set; }
		public List<InventoryInfo> attachments { get; set; }
		public List<string> cardAttachments { get; set; }
		public List<InboxActionAttachmentInfo> actionAttachments { get; set; }
		public DateTime datePosted { get; set; }
		public DateTime? dateExpires { get; set; }
	}
}
