using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.protocol;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetGuildResponse : BaseResponse {
		public GetGuildResponse() {
		}

		/// <summary>
		/// Current guild with its leaderboard summary.
		/// </summary>
		public GuildInfo guild { get; set; }
		public GuildsLeaderboardEntryInfo guildCurrentLeaderboardEntry { get; set; } //averaged info for the guild only
	}
}
