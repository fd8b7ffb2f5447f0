// Stand-in for the game server: what it keeps about a player's campaign battles (the battle started and not
// yet ended, when it started, the guildmate borrows used today).
namespace GameServer
{
    // BattleInfo as the client reads it from the player.
    public class BattleRecord
    {
        public string missionID;
        public long seed;
    }

    public partial class Player
    {
        public BattleRecord currentBattle;

        // Kept by the server only.
        public long lastBattleStart;
        public int guildBorrowsToday;
        public long guildBorrowsDate;
    }
}
