using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Represents a request to log multiple unrelated events.  This is intended to deliver more performance than
	/// multiple simultaneous requests to the AnalyticsRequest endpoint.
	/// </summary>
	public class BulkAnalyticsRequest {
		/// <summary>
		/// Each entry is a full AnalyticsRequest, so the per-event rules apply to every item.
		/// </summary>
		public List<AnalyticsRequest> requests { get; set; }
	}
}
