// Stand-in for the game server: what it keeps of island PvP (territory, pending island reward, the battle in
// progress, battle counts, the islands' activity log).
using System.Collections.Generic;

namespace GameServer
{
    public partial class Player
    {
        public string islandPvpTerritory;
        public int islandRewardAmount;      // reward currency pending at islandRewardSince
        public long islandRewardSince;
        public string pvpBattleOpponentID;  // the battle in progress, until pvpBattleExpiry
        public long pvpBattleExpiry;
        public int pvpBattlesWon;
        public int pvpBattlesDefended;
    }

    // An entry of an island's activity log (PvpActivityLogEntryInfo).
    public class PvpLogEntry
    {
        public int tier;
        public long shardID;
        public long timestamp;
        public string type;     // a PvpActivityLogEntryType name
        public string actorID;
        public string subjectID;
        public int? actorQuantity;
    }

    public partial class GameState
    {
        public readonly List<PvpLogEntry> PvpLog = new List<PvpLogEntry>();
    }
}
