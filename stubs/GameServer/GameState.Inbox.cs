// Stand-in for the game server: the guild invite's inbox action: joining a guild.
using System.Linq;

namespace GameServer
{
    public partial class GameState
    {
        // The player leaves the guild it is in and joins the one named, an open one or one that invited the player
        // (or approved its request); null, or the error key the client shows (GUILD_DISBANDED when the guild is gone,
        // GUILD_INVITE_REVOKED, GUILD_FULL; ILLEGAL_ACCESS for the owner of a guild with members).
        public string JoinGuild(Player p, string guildID, int maxMembers, bool approved = false)
        {
            Guild g = FindGuild(guildID);
            if (g == null) return "GUILD_DISBANDED";
            if (g.memberIDs.Contains(p.id)) return null;
            if (!approved && g.accessType != "OPEN" && !g.invitations.Any(i => i.playerID == p.id)) return "GUILD_INVITE_REVOKED";
            if (g.memberIDs.Count >= maxMembers) return "GUILD_FULL";
            Guild old = GuildOf(p);
            if (old != null && old.ownerID == p.id && old.memberIDs.Count > 1) return "ILLEGAL_ACCESS";
            AddMember(g, p);
            return null;
        }
    }
}
