// Stand-in for the game server: the guild state it keeps beside Records.cs (invitations and join requests,
// each member's guild points) and the membership moves.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    // An invitation (invitee) or a join request (requesting player), with its date.
    public class GuildInvite
    {
        public string playerID;
        public long date;
    }

    public partial class Guild
    {
        public List<GuildInvite> invitations = new List<GuildInvite>();
        public List<GuildInvite> requests = new List<GuildInvite>();
    }

    public partial class Player
    {
        // Points earned for the guild: the member leaderboard's score.
        public long guildScore;
    }

    public partial class GameState
    {
        public Guild FindGuild(string id)
        {
            Guild g;
            return id != null && Guilds.TryGetValue(id, out g) ? g : null;
        }

        // The player leaves the guild they are in (a guild left empty is disbanded) and joins g.
        public void AddMember(Guild g, Player p)
        {
            Guild old = GuildOf(p);
            if (old != null) RemoveMember(old, p);
            g.invitations.RemoveAll(i => i.playerID == p.id);
            g.requests.RemoveAll(i => i.playerID == p.id);
            g.memberIDs.Add(p.id);
            p.guildID = g.id;
        }

        public void RemoveMember(Guild g, Player p)
        {
            g.memberIDs.Remove(p.id);
            g.adminIDs.Remove(p.id);
            p.guildID = null;
            if (g.memberIDs.Count == 0) Disband(g);
        }

        public void Disband(Guild g)
        {
            foreach (string id in g.memberIDs.Where(Players.ContainsKey)) Players[id].guildID = null;
            Guilds.Remove(g.id);
        }
    }
}
