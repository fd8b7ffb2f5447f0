/*
 * Reports what a claim of inbox items produced: the inventory and cards awarded, the attachment
 * action types that succeeded, and error strings for the actions that failed.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The award state and optionally error messages from <see cref="ClaimInboxItemsRequest"/>
	/// </summary>
	public class ClaimInboxItemsResponse : BaseResponse {
		public List<InventoryInfo> itemsAwarded { get; set; }
		public List<CardInfo> cardsAwarded { get; set; }
		/// <summary>
		/// Starts all four lists empty, so a claim that awards nothing still returns empty lists
		/// rather than null.
		/// </summary>
		public ClaimInboxItemsResponse() {
			itemsAwarded = new List<InventoryInfo>();
			cardsAwarded = new List<CardInfo>();

			actionsProcessedSuccessfully = new List<InboxActionAttachmentType>();
			errorsProcessingActions = new List<string>();
		}

		public List<InboxActionAttachmentType> actionsProcessedSuccessfully { get; set; }

		public List<string> errorsProcessingActions { get; set; }
	}
}
