namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A standard error response from the server. It will be accompanied by an HTTP status code. The system should
	/// gracefully handle errors of type ServerException, ForbiddenRequestException, or UnauthorizedRequestException.
	/// 400 and 401 errors are generally aggravated by session or authorization expiration during extended session
	/// play - these may be safely ignored. Others should be considered critical and terminate the session.
	/// 
	/// The response itself contains a string identifier and a freeform message designed as log debug output.
	/// The string identifier is suitable for comparison and determining what logic to run. The message may contain
	/// additional server-side exception information.
	/// </summary>
	public class ErrorResponse {
		/// <summary>
		/// Branch on err; message is for logs only and may change.
		/// </summary>
		public string err { get; set; } //system-consumable response
		public string message { get; set; } //developer debug output string only
		/// <summary>
		/// Holds the API exception's code, not an HttpStatusCode value.
		/// </summary>
		public int code { get; set; } //use monocle api exception type name, not the HttpStatusCode enum

		/// <summary>
		/// Formats all three fields for logging, for example "[ErrorResponse: err=X, message=Y,
		/// code=400]".
		/// </summary>
		public override string ToString() {
			return string.Format("[ErrorResponse: err={0}, message={1}, code={2}]", err, message, code);
		}
	}
}
