/*
 * Server reply to PvP registration giving the starting tier, territory, rank, shard and squad; the
 * tier number is nullable, and setsByTerritory maps territory strings to strings.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class RegisterForPvpResponse : BaseResponse {
        public int? initialIslandTierNumber { get; set; }
        public string initialIslandTierVersion { get; set; }
        public string initialIslandTerritoryName { get; set; }
        public long initialRank { get; set; }
        public long shardID { get; set; }
        public List<string> initialPvpSquad { get; set; }
		public Dictionary<string, string> setsByTerritory { get; set; }
	}
}
