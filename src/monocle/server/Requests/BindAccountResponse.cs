using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class BindAccountResponse : BaseResponse {
		/// <summary>
		/// When succeeded is false, conflictingAccount and reBindToken describe the clash to
		/// resolve.
		/// </summary>
		public bool succeeded { get; set; }
		public PlayerInfo conflictingAccount { get; set; }
		public string reBindToken { get; set; } //If a conflict was detected, save this token to be sent back in ReBindAccountRequest.
	}
}
