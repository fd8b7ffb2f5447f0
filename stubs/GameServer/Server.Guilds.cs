// Stand-in for the game server's guild routes (guilds/*) and the player name search (players/search/names):
// browse, search and leaderboards, create and modify, join, request, leave, disband, member management,
// invitations and join requests, answered from the guilds kept in memory and GameData/GuildRules.json.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        const int GUILD_PAGE_SIZE = 20;
        // GuildAccessType names by value (the client writes the enum as its number).
        static readonly string[] AccessTypes = { "OPEN", "BY_REQUEST", "INVITE_ONLY" };

        Reply GuildsRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            if (r.Method == "GET" && r.Path == "players/search/names")
            {
                List<object> found = Named(State.Players.Values.Where(o => o.id != p.id), o => o.name, r.Query)
                    .Select(o => (object)PlayerInfo(o)).ToList();
                return Json(new Dictionary<string, object> { { "results", found } });
            }
            if (seg[0] != "guilds") return null;
            if (r.Method == "GET")
            {
                if (r.Path == "guilds/available")
                    return Json(GuildList(State.Guilds.Values.Where(g => g.id != p.guildID && g.memberIDs.Count < MaxGuildMembers())
                        .OrderBy(State.GuildRank).Take(GUILD_PAGE_SIZE)));
                if (r.Path == "guilds/search")
                    return Json(GuildList(Named(State.Guilds.Values, g => g.name, r.Query)));
                if (r.Path == "guilds/leaderboard")
                {
                    Guild own = State.GuildOf(p);
                    return Json(new Dictionary<string, object>
                    {
                        { "playerGuildCurrentEntry", own == null ? null : LeaderboardEntry(own) },
                        { "topEntries", State.Guilds.Values.OrderBy(State.GuildRank).Take(GUILD_PAGE_SIZE).Select(LeaderboardEntry).ToList() },
                        { "leaderboardResetDate", null },
                    });
                }
                Guild g = State.FindGuild(seg[1]);
                if (seg.Length == 3 && seg[2] == "leaderboard" && g != null)
                {
                    List<Player> ranked = g.memberIDs.Where(State.Players.ContainsKey).Select(id => State.Players[id]).OrderByDescending(m => m.guildScore).ToList();
                    Func<Player, Dictionary<string, object>> entry = m => new Dictionary<string, object>
                        { { "rank", ranked.IndexOf(m) + 1 }, { "score", m.guildScore }, { "playerInfo", PlayerInfo(m) } };
                    return Json(new Dictionary<string, object>
                    {
                        { "playerCurrentEntry", ranked.Contains(p) ? entry(p) : null },
                        { "topEntries", ranked.Select(entry).ToList() }, { "guild", GuildInfo(g) },
                    });
                }
                return null;
            }
            if (r.Method != "POST") return null;

            Guild mine = State.GuildOf(p);
            if (seg.Length == 1 || r.Path == "guilds/updates") return CreateOrUpdateGuild(r, p, seg.Length == 1 ? null : mine);
            if (r.Path == "guilds/members/leave")
            {
                if (mine == null) return Error(400, "GUILD_MEMBER_LEFT", "Not in a guild");
                if (mine.ownerID == p.id && mine.memberIDs.Count > 1) return Error(403, "ILLEGAL_ACCESS", "The owner must hand the guild over first");
                State.RemoveMember(mine, p);
                return Json(new Dictionary<string, object> { { "guild", null } });
            }
            if (r.Path == "guilds/disband")
            {
                if (mine == null || mine.ownerID != p.id) return Error(403, "ILLEGAL_ACCESS", "Only the owner disbands the guild");
                if (mine.memberIDs.Count > 1) return Error(400, "GUILD_NOT_EMPTY", "The guild still has members");
                State.Disband(mine);
                return Json(new Dictionary<string, object>());
            }
            if (seg.Length == 4 && seg[1] == "members") return MemberAction(seg[3], mine, p, State.Players.ContainsKey(seg[2]) ? State.Players[seg[2]] : null);

            Guild target = State.FindGuild(seg[1]);
            if (seg.Length == 3 && seg[2] == "members")
            {
                string err = State.JoinGuild(p, seg[1], MaxGuildMembers());
                return err != null ? Error(400, err, err) : UpdatedGuild(target);
            }
            if (seg.Length == 3 && seg[2] == "requests")
            {
                if (target == null) return Error(400, "GUILD_DISBANDED", "No guild " + seg[1]);
                if (target.memberIDs.Contains(p.id)) return Error(400, "GUILD_MEMBERSHIP_EXISTS", "Already a member");
                if (target.requests.Any(i => i.playerID == p.id)) return Error(400, "GUILD_PLAYER_ALREADY_INVITED", "Already requested");
                target.requests.Add(new GuildInvite { playerID = p.id, date = GameState.Now() });
                return UpdatedGuild(target);
            }
            return null;
        }

        // POST guilds (CreateGuildRequest; the creation cost leaves the inventory) or guilds/updates (the guild g).
        Reply CreateOrUpdateGuild(ReceivedRequest r, Player p, Guild g)
        {
            JsonData req = JsonMapper.ToObject(r.Body);
            string name = Str(req, "name"), motto = Str(req, "motto");
            JsonData access = Has(req, "accessType") ? req["accessType"] : null;
            string accessType = access == null ? null : access.IsInt ? AccessTypes[(int)access] : (string)access;
            bool create = r.Path == "guilds";
            if (create && State.GuildOf(p) != null) return Error(400, "GUILD_MEMBERSHIP_EXISTS", "Already in a guild");
            if (!create && (g == null || (g.ownerID != p.id && !g.adminIDs.Contains(p.id)))) return Error(403, "ADMIN_ACCESS_REQUIRED", "Not a guild admin");

            JsonData nameRules = GuildRules()["nameRules"];
            if ((create || !string.IsNullOrEmpty(name)) &&
                (string.IsNullOrWhiteSpace(name) || name.Trim().Length < (int)nameRules["minLength"] || name.Trim().Length > (int)nameRules["maxLength"]))
                return Error(400, "INVALID_NAME", "Invalid guild name");
            if (!string.IsNullOrEmpty(name) && State.Guilds.Values.Any(o => o != g && string.Equals(o.name, name.Trim(), StringComparison.OrdinalIgnoreCase)))
                return Error(400, "GUILD_NAME_TAKEN", "Guild name taken: " + name);
            if (motto != null && motto.Length > GuildRule("maxMottoLength")) return Error(400, "INVALID_MOTTO", "Motto too long");
            if (!AccessTypes.Contains(accessType)) accessType = "OPEN";

            if (!create)
            {
                if (!string.IsNullOrEmpty(name)) g.name = name.Trim();
                if (!string.IsNullOrEmpty(motto)) g.motto = motto;
                g.accessType = accessType;
                return UpdatedGuild(g);
            }

            JsonData cost = GuildRules()["createGuildCost"];
            List<InventoryItem> deltas = Spend(p, (string)cost["currency"], (int)cost["quantity"]);
            if (deltas == null) return Error(400, "NOT_ENOUGH_CURRENCY", "Not enough " + (string)cost["currency"]);
            g = new Guild { id = Guid.NewGuid().ToString(), name = name.Trim(), motto = motto, accessType = accessType, ownerID = p.id, adminIDs = new List<string>(), memberIDs = new List<string>() };
            State.Guilds[g.id] = g;
            State.AddMember(g, p);
            return Json(new Dictionary<string, object> { { "guild", GuildInfo(g) }, { "creationCostInventoryDeltas", deltas } });
        }

        // POST guilds/members/{id}/promote|demote|kick|transferGuild|invite|disinvite|approve|reject by p in g.
        Reply MemberAction(string action, Guild g, Player p, Player other)
        {
            if (g == null) return Error(400, "GUILD_MEMBER_LEFT", "Not in a guild");
            bool owner = g.ownerID == p.id, admin = owner || g.adminIDs.Contains(p.id);
            if (!admin) return Error(403, "ADMIN_ACCESS_REQUIRED", "Not a guild admin");
            if (other == null) return Error(404, "NOT_FOUND", "No such player");
            bool member = g.memberIDs.Contains(other.id);
            bool otherAdmin = other.id == g.ownerID || g.adminIDs.Contains(other.id);
            switch (action)
            {
                case "promote":
                    if (!member) return Error(400, "GUILD_MEMBER_LEFT", other.name + " left the guild");
                    if (g.adminIDs.Count + 1 >= GuildRule("maxAdminCount")) return Error(400, "ADMIN_LIST_FULL", "No room for another admin");
                    if (!otherAdmin) g.adminIDs.Add(other.id);
                    break;
                case "demote":
                    if (!owner) return Error(403, "ILLEGAL_ACCESS", "Only the owner demotes");
                    if (!member) return Error(400, "GUILD_MEMBER_LEFT", other.name + " left the guild");
                    g.adminIDs.Remove(other.id);
                    break;
                case "kick":
                    if (!member) return Error(400, "GUILD_MEMBER_LEFT", other.name + " left the guild");
                    if (otherAdmin && !owner || other.id == g.ownerID) return Error(403, "ILLEGAL_ACCESS", "Cannot kick " + other.name);
                    State.RemoveMember(g, other);
                    break;
                case "transferGuild":
                    if (!owner) return Error(403, "ILLEGAL_ACCESS", "Only the owner hands the guild over");
                    if (!member) return Error(400, "GUILD_MEMBER_LEFT", other.name + " left the guild");
                    g.adminIDs.Remove(other.id);
                    g.ownerID = other.id;
                    break;
                case "invite":
                    if (member) return Error(400, "GUILD_MEMBERSHIP_EXISTS", other.name + " is in the guild");
                    if (g.invitations.Any(i => i.playerID == other.id)) return Error(400, "GUILD_PLAYER_ALREADY_INVITED", other.name + " is invited");
                    g.invitations.Add(new GuildInvite { playerID = other.id, date = GameState.Now() });
                    other.inbox.Add(new InboxItem
                    {
                        itemID = Guid.NewGuid().ToString(), datePosted = GameState.Now(),
                        titleTextLocKey = "kLang_Inbox.GuildInvite.Title", titleTextLocParams = new List<string> { g.name },
                        bodyTextLocKey = "kLang_Inbox.GuildInvite.Body", bodyTextLocParams = new List<string> { p.name, g.name },
                        senderLocKey = "kLang_Inbox.Sender.Player", senderLocParams = new List<string> { p.name },
                        attachments = new List<InventoryItem>(), cardAttachments = new List<string>(),
                        actionAttachments = new List<InboxActionAttachment> { new InboxActionAttachment
                            { actionType = "GUILD_INVITE", actionParams = new Dictionary<string, string> { { "guildID", g.id } } } },
                    });
                    break;
                case "disinvite":
                    g.invitations.RemoveAll(i => i.playerID == other.id);
                    break;
                case "approve":
                    if (!g.requests.Any(i => i.playerID == other.id)) return Error(400, "GUILD_MEMBER_LEFT", other.name + " has no request");
                    string err = State.JoinGuild(other, g.id, MaxGuildMembers(), true);
                    if (err != null) return Error(400, err, err);
                    break;
                case "reject":
                    g.requests.RemoveAll(i => i.playerID == other.id);
                    break;
                default:
                    return null;
            }
            return UpdatedGuild(g);
        }

        // The cost's items taken from the inventory (as StorePay takes them), as (negative) deltas; null when the player
        // has too little.
        static List<InventoryItem> Spend(Player p, string currency, int quantity)
        {
            Dictionary<string, int> before = p.inventory.GroupBy(i => i.itemName).ToDictionary(g => g.Key, g => g.First().itemQuantity);
            Func<InventoryItem, int> held = i => before.TryGetValue(i.itemName, out int q) ? q : 0;
            return StorePay(p, currency, quantity)?.Where(i => i.itemQuantity != held(i))
                .Select(i => new InventoryItem { itemName = i.itemName, itemQuantity = i.itemQuantity - held(i) }).ToList();
        }

        // The page of items whose name holds the query's partialName, from its resultsOffset.
        static IEnumerable<T> Named<T>(IEnumerable<T> all, Func<T, string> name, Dictionary<string, string> query)
        {
            string part, offset;
            query.TryGetValue("partialName", out part);
            query.TryGetValue("resultsOffset", out offset);
            int skip;
            int.TryParse(offset, out skip);
            return all.Where(x => name(x) != null && name(x).IndexOf(part ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(name).Skip(skip).Take(GUILD_PAGE_SIZE);
        }

        // GetAvailableGuildsResponse
        Dictionary<string, object> GuildList(IEnumerable<Guild> guilds)
        {
            List<Guild> list = guilds.ToList();
            return new Dictionary<string, object>
            {
                { "availableGuilds", list.Select(g => (object)GuildInfo(g)).ToList() },
                { "guildLeaderboardEntries", list.Select(LeaderboardEntry).ToList() },
            };
        }

        // GuildsLeaderboardEntryInfo
        Dictionary<string, object> LeaderboardEntry(Guild g)
        {
            return new Dictionary<string, object>
            {
                { "guildID", g.id }, { "guildName", g.name }, { "rank", State.GuildRank(g) }, { "score", g.score },
                { "memberCount", g.memberIDs.Count },
            };
        }

        // GuildInviteInfo of each invitation or request whose player is known.
        List<object> Invites(List<GuildInvite> invites)
        {
            return invites.Where(i => State.Players.ContainsKey(i.playerID))
                .Select(i => (object)new Dictionary<string, object> { { "invitee", PlayerInfo(State.Players[i.playerID]) }, { "dateInvited", i.date } }).ToList();
        }

        // UpdateGuildResponse
        Reply UpdatedGuild(Guild g)
        {
            return Json(new Dictionary<string, object> { { "guild", GuildInfo(g) } });
        }

        JsonData GuildRules()
        {
            return GameData(GameDefFiles["GUILD_RULES"]);
        }

        int GuildRule(string name)
        {
            return (int)GuildRules()[name];
        }
    }
}
