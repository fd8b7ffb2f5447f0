using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Specialized client info response to expose only certain pvp leaderboard state information.
	/// </summary>
	public class GetCurrentPvpLeaderboardStateResponse : BaseResponse {
		/// <summary>
		/// Null when the player has no island tier.
		/// </summary>
		public int? islandTierNumber { get; set; }
		public string playerCurrentIslandTerritoryName { get; set; }
		/// <summary>
		/// Rank in the player's current territory.
		/// </summary>
		public long playerCurrentRank { get; set; }

		//shard name is client side calc:  JalvaBex_Shared_DungeonUtil.defaultTierNameProvider.Invoke(playerInfo.islandPvpTierNumber.Value);
		public List<PvpLeaderboardEntryInfo> topLeaderboardEntries { get; set; }
	}
}
