/*
 * Returns the player's guild member leaderboard entry, the top entries and the guild itself.
 * Nothing is initialized, so unset fields stay null.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetGuildMemberLeaderboardResponse : BaseResponse {
		public GetGuildMemberLeaderboardResponse() {
		}

		public GuildMemberLeaderboardEntryInfo playerCurrentEntry { get; set; }
		public List<GuildMemberLeaderboardEntryInfo> topEntries { get; set; }
		public GuildInfo guild { get; set; } //guild info (current member list) for convenience
	}
}
