/*
 * Returns PvP opponent leaderboard entries with the player's current rank and Island territory
 * name.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetPvpOpponentsResponse : BaseResponse {
		public long playerCurrentRank { get; set; }
		public string playerCurrentIslandTerritoryName { get; set; }
		public List<PvpLeaderboardEntryInfo> opponents { get; set; }
	}
}
