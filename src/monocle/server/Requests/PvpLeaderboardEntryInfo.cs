/*
 * One PvP leaderboard row with rank, island territory name and player.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class PvpLeaderboardEntryInfo {
        public long rank { get; set; }
        public string islandPvpTerritoryName { get; set; }
        public PlayerInfo playerInfo { get; set; }
        /// <summary>
        /// Returns the player's pvpSquad, or null when no playerInfo is set.
        /// </summary>
        public List<CardInfo> cards { 
            get { 
                return playerInfo == null ? null : playerInfo.pvpSquad;
            }
        }
    }
}
