using System;
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Represents a request to track a single event (but no player properties).
	/// </summary>
	public class AnalyticsRequest {
		/// <summary>
		/// A null eventTime leaves the event time to the receiver.
		/// </summary>
		public string eventName { get; set; }
		public List<object> properties { get; set; }
		public DateTime? eventTime { get; set; }
	}
}
