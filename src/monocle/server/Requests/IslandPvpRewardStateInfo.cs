/*
 * Player's island PvP reward state: collectable amount, trophies, an optional time when rewards
 * are full, and the current territory, tier and shard.
 */
using System;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class IslandPvpRewardStateInfo {
		public int availableToCollectAmount { get; set; }
        public int numTrophies { get; set; }
		public DateTime? fullAtTime { get; set; }
        public string currentTerritory { get; set; }
        public int currentIslandTierNumber { get; set; }
        public string currentIslandTierVersion { get; set; }
        public long currentIslandShardID { get; set; }
    }
}
