using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Represents a request to log multiple unrelated telemetry events.  This is intended to deliver more performance
	/// than multiple simultaneous requests to the LogTelemetry endpoint.
	/// </summary>
	public class BulkLogTelemetryRequest {
		/// <summary>
		/// Each entry keeps its own level and timestamp; nothing is shared across the batch.
		/// </summary>
		public List<LogTelemetryRequest> requests { get; set; }
	}
}
