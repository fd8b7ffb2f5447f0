/*
 * Lists available guilds together with guild leaderboard entries. The constructor starts both
 * lists empty, so a response with neither holds empty lists.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetAvailableGuildsResponse : BaseResponse {
		public GetAvailableGuildsResponse() {
			availableGuilds = new List<GuildInfo>();
			guildLeaderboardEntries = new List<GuildsLeaderboardEntryInfo>();
		}

		public List<GuildInfo> availableGuilds { get; set; }
		public List<GuildsLeaderboardEntryInfo> guildLeaderboardEntries { get; set; }
	}
}
