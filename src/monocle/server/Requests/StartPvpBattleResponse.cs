/*
 * Server reply starting a PvP battle: opponent leaderboard entry, combat expiry time, a seed and
 * the resulting inventory.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class StartPvpBattleResponse : BaseResponse {
        public PvpLeaderboardEntryInfo opponentEntry { get; set; }
		public DateTime combatExpiryTimestamp { get; set; }
		public long seed { get; set; }
        public List<InventoryInfo> resultInventory { get; set; }
    }
}
