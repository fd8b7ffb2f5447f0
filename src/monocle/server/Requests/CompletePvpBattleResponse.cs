using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Response for <see cref="CompletePvpBattleRequest"/>.  Contains updated leaderboard infos.
	/// </summary>
	public class CompletePvpBattleResponse : BaseResponse {
		/// <summary>
		/// Both entries come back so the client can refresh the two sides of the leaderboard.
		/// </summary>
		public PvpLeaderboardEntryInfo playerUpdatedLeaderboardEntry { get; set; }
		public PvpLeaderboardEntryInfo opponentUpdatedLeaderboardEntry { get; set; }

		/// <summary>
		/// Null when the player lost.
		/// </summary>
		public int? newPlayerPvpWinCount { get; set; } //Provided if the player won, which in turn updates their lifetime PvP win count.
	}
}
