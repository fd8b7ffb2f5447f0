using System;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Returns a client request time and current server time in java epoc milliseconds.  The roundtrip network info
	/// should be netReturnTimeUTCms - currnetRequestTimeUTCms.  It is intended to be used for debugging and adjusting
	/// currentTimeUTCms on the request object.
	/// </summary>
	public class GetTimeResponse : BaseResponse {
		public long clientRequestTime { get; set; }

		/// <summary>
		/// Both times are Java epoch milliseconds; round trip is local receive time minus
		/// clientRequestTime.
		/// </summary>
		public DateTime GetClientRequestTimeAsDate() {
			return TimeManager.JavaTimeStampToDateTime(clientRequestTime);
		}

		public long serverTime { get; set; }

		public DateTime GetServerTimeAsDate() {
			return TimeManager.JavaTimeStampToDateTime(serverTime);
		}
	}
}
