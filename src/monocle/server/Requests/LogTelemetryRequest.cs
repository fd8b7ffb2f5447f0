using System;
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Represents a request to log special or interesting events.
	/// </summary>
	public class LogTelemetryRequest {
		/// <summary>
		/// Severity of the entry; names are sent as text.
		/// </summary>
		public enum TelemetryLevel {
			INFO,
			WARN,
			ERROR
		}

		public TelemetryLevel level { get; set; }
		/// <summary>
		/// Free-form payload; values must be JSON-serializable.
		/// </summary>
		public Dictionary<string, object> data { get; set; }
		public DateTime? eventTimestamp { get; set; }
	}
}
