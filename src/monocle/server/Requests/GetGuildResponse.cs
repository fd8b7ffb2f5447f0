/*
 * Returns a guild together with its current entry on the guilds leaderboard.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetGuildResponse : BaseResponse {
		public GetGuildResponse() {
		}

		public GuildInfo guild { get; set; }
		public GuildsLeaderboardEntryInfo guildCurrentLeaderboardEntry { get; set; } //averaged info for the guild only
	}
}
