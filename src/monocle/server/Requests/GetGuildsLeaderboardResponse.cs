/*
 * Returns the player's guild leaderboard entry, the top guild entries and the leaderboard reset
 * date, which may be null.
 */
using System;
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetGuildsLeaderboardResponse : BaseResponse {
		public GetGuildsLeaderboardResponse() {
		}

		public GuildsLeaderboardEntryInfo playerGuildCurrentEntry { get; set; }
		public List<GuildsLeaderboardEntryInfo> topEntries { get; set; }
		public DateTime? leaderboardResetDate { get; set; }
	}
}
