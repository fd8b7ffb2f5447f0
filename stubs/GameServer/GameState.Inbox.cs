// Stand-in for the game server: the guild invite's inbox action: joining a guild.
namespace GameServer
{
    public partial class GameState
    {
        // The player leaves the guild it is in and joins the one named; null, or the error key the client shows
        // (GUILD_DISBANDED when the guild is gone, GUILD_FULL).
        public string JoinGuild(Player p, string guildID, int maxMembers)
        {
            Guild g;
            if (guildID == null || !Guilds.TryGetValue(guildID, out g)) return "GUILD_DISBANDED";
            if (g.memberIDs.Contains(p.id)) return null;
            if (g.memberIDs.Count >= maxMembers) return "GUILD_FULL";
            Guild old = GuildOf(p);
            if (old != null)
            {
                old.memberIDs.Remove(p.id);
                old.adminIDs.Remove(p.id);
            }
            g.memberIDs.Add(p.id);
            p.guildID = g.id;
            return null;
        }
    }
}
