// Stand-in for the game server: the admin routes that the admin tool (AT_MainView and its AT_* panels) calls. An
// admin logs in with a name and password that Data/admins.json holds; with that session the routes search and
// edit the players, guilds and inbox items the stand-in keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        Reply AdminRoute(ReceivedRequest r, string[] seg)
        {
            JsonData body = r.Body.Length > 0 ? JsonMapper.ToObject(r.Body) : null;
            Dictionary<string, string> q = r.Query;
            if (r.Path == "admin/auth")
            {
                string name = Str(body, "adminUserName");
                if (!State.Admins.Any(a => a.adminUserName == name && a.authCredentials == Str(body, "authCredentials")))
                    return Error(403, "ERR_INVALID_ADMIN_CREDENTIALS", "Unknown admin name or password");
                string session = Guid.NewGuid().ToString();
                State.AdminSessions[session] = name;
                return Json(new Dictionary<string, object> { { "sessionID", session }, { "adminUserName", name } });
            }
            string sessionID;
            r.Headers.TryGetValue(SESSION_HEADER, out sessionID);
            if (sessionID == null || !State.AdminSessions.ContainsKey(sessionID)) return Error(401, "SESSION_EXPIRED", "No admin session " + sessionID);

            string path = r.Path.Substring("admin/".Length), text = q.GetValueOrDefault("name") ?? "";
            switch (path)
            {
                case "players/name":
                    return AdminPlayers(State.Players.Values.Where(p => p.name != null && p.name.Contains(text, StringComparison.OrdinalIgnoreCase)));
                case "players/friendcode":
                    return AdminPlayers(State.Players.Values.Where(p => p.friendCode == q.GetValueOrDefault("code")));
                case "players/accountid":
                    return AdminPlayers(State.Players.Values.Where(p => p.id == q.GetValueOrDefault("id")));
                case "players/externalid":
                    return AdminPlayers(State.Accounts.Where(a => a.Key.EndsWith(":" + q.GetValueOrDefault("id"), StringComparison.Ordinal)
                        && (!q.ContainsKey("providerName") || a.Key.StartsWith(q["providerName"] + ":", StringComparison.Ordinal)))
                        .Select(a => State.Players[a.Value]).Distinct());
                case "guilds/name":
                    return AdminGuilds(State.Guilds.Values.Where(g => g.name != null && g.name.Contains(text, StringComparison.OrdinalIgnoreCase)));
                case "guilds/resetname":
                case "guilds/resetmotto":
                    Guild guild = State.Guilds.GetValueOrDefault(q.GetValueOrDefault("id") ?? "");
                    if (guild == null) return Error(404, "GUILD_NOT_FOUND", "No guild " + q.GetValueOrDefault("id"));
                    if (path == "guilds/resetname") guild.name = "Guild " + guild.id; else guild.motto = "";
                    return AdminGuilds(new[] { guild });
                case "inbox/global":
                    State.GlobalInbox.RemoveAll(i => i.dateExpires != null && i.dateExpires.Value <= GameState.Now());
                    return Json(new Dictionary<string, object> { { "inboxItems", State.GlobalInbox } });
                case "inbox/create":
                    return AdminSendInbox(body);
                case "players/ban":
                    Dictionary<string, bool> expected = JsonMapper.ToObject<Dictionary<string, bool>>(body["expectedCurrentBanStatus"].ToJson());
                    if (expected.Any(e => !State.Players.ContainsKey(e.Key) || State.Players[e.Key].banned != e.Value))
                        return Error(409, "ERR_BAN_STATUS_CHANGED", "A player's ban status is not the one expected");
                    foreach (string id in expected.Keys) State.Players[id].banned = !expected[id];
                    return AdminPlayers(expected.Keys.Select(id => State.Players[id]));
            }

            // The routes on one player.
            string playerID = q.GetValueOrDefault("playerID") ?? q.GetValueOrDefault("id") ?? Str(body, "playerID");
            Player player = playerID == null ? null : State.Players.GetValueOrDefault(playerID);
            if (player == null) return Error(404, "PLAYER_NOT_FOUND", "No player " + playerID);
            switch (path)
            {
                case "currency":
                    int quantity;
                    if (!q.ContainsKey("currency") || !int.TryParse(q.GetValueOrDefault("quantity"), out quantity))
                        return Error(400, "BAD_REQUEST", "currency and quantity are needed");
                    GameState.Add(player, q["currency"], quantity);
                    return AdminPlayers(new[] { player });
                case "players/resetname":
                    player.name = State.NewPlayerName;
                    return AdminPlayers(new[] { player });
                case "players/unlink":
                    string provider = Str(body, "externalProvider"), idValue = Str(body, "idValue");
                    List<string> keys = State.Accounts.Where(a => a.Value == player.id && (provider == null || a.Key == provider + ":" + idValue)).Select(a => a.Key).ToList();
                    if (provider != null && keys.Count == 0) return Error(404, "EXTERNAL_ID_NOT_FOUND", "No " + provider + " id " + idValue);
                    keys.ForEach(k => State.Accounts.Remove(k));
                    player.boundAccounts.RemoveAll(t => !State.Accounts.Any(a => a.Value == player.id && a.Key.StartsWith(t + ":", StringComparison.Ordinal)));
                    return AdminPlayers(new[] { player });
                case "players/mission/progress":
                    string missionID = q.GetValueOrDefault("missionID");
                    if (!GameData("CampaignDefinitions.json")["missions"].Cast<JsonData>().Any(m => (string)m["id"] == missionID))
                        return Error(404, "MISSION_NOT_FOUND", "No mission " + missionID);
                    MissionState state = player.missions.FirstOrDefault(m => m.missionDefID == missionID);
                    if (state == null) player.missions.Add(state = new MissionState { missionDefID = missionID });
                    state.stars = 3;
                    return Json(new Dictionary<string, object> { { "missionInfo", state }, { "resultInventory", player.inventory } });
                case "inbox/player":
                    return Json(new Dictionary<string, object> { { "inboxItems", State.Inbox(player) } });
                case "inbox/player/delete":
                    if (player.inbox.RemoveAll(i => i.itemID == q.GetValueOrDefault("itemID")) == 0)
                        return Error(404, "INBOX_ITEM_NOT_FOUND", "No inbox item " + q.GetValueOrDefault("itemID"));
                    return Json(AdminPlayerInfo(player));
            }
            return Error(404, "NOT_FOUND", "No route for " + r.Method + " /" + r.Path);
        }

        // An inbox item for the players named, or for every player (and kept as a global item), expiring after the
        // hours given; the players it went to.
        Reply AdminSendInbox(JsonData body)
        {
            bool global = (bool)body["isGlobalItem"];
            List<string> ids = global ? State.Players.Keys.ToList() : JsonMapper.ToObject<List<string>>(body["playerIDs"].ToJson());
            if (ids.Any(id => !State.Players.ContainsKey(id))) return Error(404, "PLAYER_NOT_FOUND", "No player among " + string.Join(",", ids));
            // The client sends its own dates, which the server sets, and nulls for what the item does not hold.
            System.Collections.IDictionary sent = body["item"];
            foreach (string key in body["item"].Keys.Where(k => body["item"][k] == null || k.StartsWith("date", StringComparison.Ordinal)).ToList()) sent.Remove(key);
            string json = body["item"].ToJson();
            long now = GameState.Now();
            Func<InboxItem> made = () =>
            {
                InboxItem item = JsonMapper.ToObject<InboxItem>(json);
                item.itemID = Guid.NewGuid().ToString();
                item.datePosted = now;
                if (body["durationHours"] != null && (int)body["durationHours"] > 0) item.dateExpires = now + (int)body["durationHours"] * 3600000L;
                return item;
            };
            if (global) State.GlobalInbox.Add(made());
            ids.ForEach(id => State.Players[id].inbox.Add(made()));
            return AdminPlayers(global ? new Player[0] : ids.Select(id => State.Players[id]));
        }

        Reply AdminPlayers(IEnumerable<Player> players)
        {
            return Json(new Dictionary<string, object> { { "results", players.Select(AdminPlayerInfo).ToList() } });
        }

        Reply AdminGuilds(IEnumerable<Guild> guilds)
        {
            return Json(new Dictionary<string, object> { { "results", guilds.Select(GuildInfo).ToList() } });
        }

        // AdminPlayerInfo: the player as the admin sees it, with the external ids it logs in with (provider -> ids).
        Dictionary<string, object> AdminPlayerInfo(Player p)
        {
            Dictionary<string, List<string>> external = State.Accounts.Where(a => a.Value == p.id).Select(a => a.Key.Split(':', 2))
                .GroupBy(k => k[0]).ToDictionary(g => g.Key, g => g.Select(k => k[1]).ToList());
            return PlayerFields(p, new Dictionary<string, object>
            {
                { "externalIDs", external }, { "islandPvpTierNumber", p.islandPvpTierNumber }, { "islandPvpShardID", p.islandPvpShardID },
                { "islandPvpRank", p.islandPvpRank }, { "inventory", p.inventory }, { "cards", p.cards }, { "missions", p.missions },
                { "guild", GuildInfo(State.GuildOf(p)) }, { "priorSquads", p.priorSquads }, { "banned", p.banned },
                { "maintenanceMode", false }, { "quests", p.quests },
            });
        }
    }
}
