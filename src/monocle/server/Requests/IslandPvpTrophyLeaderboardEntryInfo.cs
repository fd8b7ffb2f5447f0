/*
 * One trophy leaderboard row with rank, trophy count and player.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class IslandPvpTrophyLeaderboardEntryInfo {
        public long rank { get; set; }
        public long numTrophies { get; set; }
        public PlayerInfo playerInfo { get; set; }
        /// <summary>
        /// Read-only view of the player's PvP squad; gives null when playerInfo is missing instead
        /// of throwing.
        /// </summary>
        public List<CardInfo> cards {
            get {
                return playerInfo == null ? null : playerInfo.pvpSquad;
            }
        }
    }
}
