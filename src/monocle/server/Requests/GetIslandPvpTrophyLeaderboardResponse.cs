/*
 * Returns the Island PvP trophy leaderboard as a list of entries.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetIslandPvpTrophyLeaderboardResponse : BaseResponse {
		public List<IslandPvpTrophyLeaderboardEntryInfo> entries { get; set; }
	}
}
