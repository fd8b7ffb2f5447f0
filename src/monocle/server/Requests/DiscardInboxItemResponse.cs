using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The inventory delta state and optionally error messages from <see cref="DiscardInboxItemRequest"/>
	/// </summary>
	public class DiscardInboxItemResponse : BaseResponse {
		/// <summary>
		/// Starts both lists empty so a discard with no attachments gives no nulls.
		/// </summary>
		public DiscardInboxItemResponse() {
			actionsProcessedSuccessfully = new List<InboxActionAttachmentType>();
			errorsProcessingActions = new List<string>();
		}

		public List<InboxActionAttachmentType> actionsProcessedSuccessfully { get; set; }

		public List<string> errorsProcessingActions { get; set; }
	}
}
