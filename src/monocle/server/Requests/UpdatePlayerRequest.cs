using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A player data update request.  Sending an empty string or omitting the entire field short circuits
	/// the updating original value.  To clear out values, send a " " whitespace string.
	/// </summary>
	public class UpdatePlayerRequest {
		/// <summary>
		/// For both fields: empty or omitted keeps the stored value, and a single space clears it.
		/// </summary>
		public string name { get; set; }
		public string language { get; set; }
	}
}
