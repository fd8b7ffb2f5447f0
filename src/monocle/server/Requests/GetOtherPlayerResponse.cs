using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Encapsulates a response designed to show the client a limited set of information about another player.
	/// </summary>
	public class GetOtherPlayerResponse : BaseResponse {
		/// <summary>
		/// A limited view, so fields beyond the public ones may be null.
		/// </summary>
		public PlayerInfo playerInfo { get; set; }
	}
}
