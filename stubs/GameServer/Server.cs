// Stand-in for the game server: the HTTP server on loopback answering the routes ServerManager calls,
// from the request and the state it keeps in memory; it also serves the game definitions (GameData/).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
    public class ReceivedRequest
    {
        public string Method;
        public string Path;     // without the leading '/' and the query, e.g. "players/variants/config"
        public Dictionary<string, string> Query;
        public Dictionary<string, string> Headers;
        public string Body;     // un-gzipped
        public int Status;      // the status answered
    }

    public partial class Server
    {
        const string SESSION_HEADER = "X-PRIROVEX-Session";
        const string CURRENT_CONF_HEADER = "X-PRIROVEX-Current-Conf-Version";

        // GameDefsType name -> file in GameData/
        public static readonly Dictionary<string, string> GameDefFiles = new Dictionary<string, string>
        {
            { "CARD_CATALOG", "CardDefinitions.json" },
            { "CAMPAIGN_CATALOG", "CampaignDefinitions.json" },
            { "TAG_RULES", "TagRules.json" },
            { "SET_RULES", "SetRules.json" },
            { "EQUIPMENT_RULES", "EquipmentRules.json" },
            { "PLAYER_RULES", "PlayerRules.json" },
            { "CARD_RULES", "CardRules.json" },
            { "ISLAND_PVP_RULES", "IslandPvPRules.json" },
            { "PVP_RULES", "PvPRules.json" },
            { "EVENT_SCHEDULE", "EventDefinitions.json" },
            { "STORE_CATALOG", "StoreDefinitions.json" },
            { "QUEST_RULES", "QuestRules.json" },
            { "QUEST_CATALOG", "QuestDefinitions.json" },
            { "GUILD_RULES", "GuildRules.json" },
            { "ASSET_BUNDLES", "AssetBundleRules.json" },
            { "FTUE_RULES", "FtueRules.json" },
            { "SHARED_LOOT_CATALOG", "SharedLootDefinitions.json" },
            { "DAILY_REWARDS", "DailyRewardsRules.json" },
            { "GAME_RULES", "GameRules.json" },
        };

        HttpListener listener;
        Thread thread;
        // Each area's routes of a player live in its own file (Server.<Area>.cs), in a method named <Area>Routes
        // that answers the request, or returns null when the route is not the area's.
        delegate Reply AreaRoutes(ReceivedRequest r, string[] seg, Player p);
        readonly List<AreaRoutes> areaRoutes;

        public Server()
        {
            areaRoutes = GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(m => m.Name.EndsWith("Routes", StringComparison.Ordinal) && m.ReturnType == typeof(Reply))
                .OrderBy(m => m.Name).Select(m => (AreaRoutes)m.CreateDelegate(typeof(AreaRoutes), this)).ToList();
        }
        readonly List<ReceivedRequest> received = new List<ReceivedRequest>();

        public int Port { get; private set; }
        public string RepoRoot { get; private set; }
        public string GameDataDir { get { return Path.Combine(RepoRoot, "GameData"); } }
        public GameState State { get; private set; }
        public ChatServer Chat { get; private set; }
        // Lock this while reading State from another thread.
        public readonly object StateLock = new object();
        // Where each request is logged (null: silent).
        public TextWriter Log;

        public List<ReceivedRequest> Received
        {
            get { lock (received) return new List<ReceivedRequest>(received); }
        }

        // port 0 picks a free port; chatPort 0 picks a free port for the chat server, below 0 runs none.
        public void Start(int port, int chatPort = -1)
        {
            RepoRoot = FindRepoRoot();
            string dataDir = Path.Combine(AppContext.BaseDirectory, "Data");
            if (!Directory.Exists(dataDir)) dataDir = Path.Combine(RepoRoot, "stubs", "GameServer", "Data");
            State = new GameState(dataDir);

            Port = port > 0 ? port : FreePort();
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Port));
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", Port));
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();

            if (chatPort >= 0)
            {
                Chat = new ChatServer(this);
                Chat.Start(chatPort);
            }
        }

        public void Stop()
        {
            if (Chat != null) Chat.Stop();
            if (listener != null) listener.Close();
            listener = null;
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // MONOCLE_ROOT, else the first folder above the program holding Monocle.sln.
        public static string FindRepoRoot()
        {
            string env = Environment.GetEnvironmentVariable("MONOCLE_ROOT");
            if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Monocle.sln"))) return d.FullName;
            throw new Exception("Monocle.sln not found above " + AppContext.BaseDirectory + "; set MONOCLE_ROOT");
        }

        void Serve()
        {
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; }
                try { Answer(ctx); }
                catch (Exception e) { Console.Error.WriteLine("[GameServer] " + e); }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            ReceivedRequest r = new ReceivedRequest
            {
                Method = req.HttpMethod,
                Path = req.Url.AbsolutePath.Trim('/'),
                Query = new Dictionary<string, string>(),
                Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
            };
            foreach (string key in req.QueryString.AllKeys)
                if (key != null) r.Query[key] = req.QueryString[key];
            foreach (string key in req.Headers.AllKeys)
                r.Headers[key] = req.Headers[key];

            Stream body = req.InputStream;
            if (string.Equals(req.Headers["Content-Encoding"], "gzip", StringComparison.OrdinalIgnoreCase))
                body = new GZipStream(body, CompressionMode.Decompress);
            using (StreamReader reader = new StreamReader(body, Encoding.UTF8))
                r.Body = reader.ReadToEnd();

            string baseUrl = req.Url.GetLeftPart(UriPartial.Authority) + "/";
            Reply reply;
            lock (StateLock)
            {
                try { reply = Route(r, baseUrl); }
                catch (Exception e) { reply = Error(500, "SERVER_ERROR", e.Message); }
            }
            r.Status = reply.Status;
            lock (received) received.Add(r);
            if (Log != null) Log.WriteLine("[GameServer] {0} /{1} -> {2}", r.Method, r.Path, r.Status);

            byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
            HttpListenerResponse resp = ctx.Response;
            resp.StatusCode = reply.Status;
            resp.ContentType = reply.ContentType;
            resp.Headers[CURRENT_CONF_HEADER] = Versions().configuration;
            resp.ContentLength64 = bytes.Length;
            resp.OutputStream.Write(bytes, 0, bytes.Length);
            resp.Close();
        }

        class Reply
        {
            public int Status = 200;
            public string Body;
            public string ContentType = "application/json";
        }

        static Reply Json(object value)
        {
            return new Reply { Body = JsonMapper.ToJson(value) };
        }

        // The error body ServerManager.DoRequest routes on: code (401 = session expired), err, message.
        static Reply Error(int status, string err, string message)
        {
            return new Reply
            {
                Status = status,
                Body = JsonMapper.ToJson(new Dictionary<string, object> { { "code", status }, { "err", err }, { "message", message } }),
            };
        }

        Reply Route(ReceivedRequest r, string baseUrl)
        {
            string[] seg = r.Path.Split('/');
            bool get = r.Method == "GET", post = r.Method == "POST";
            Reply refused = Refusal(r);
            if (refused != null) return refused;

            // Routes without a session.
            if (post && r.Path == "auth") return Auth(r);
            if (get && r.Path == "configuration") return Configuration(baseUrl);
            if (get && seg.Length == 2 && seg[0] == "gamedata") return TextFile(GameDataDir, seg[1]);
            if (get && seg.Length == 2 && seg[0] == "localization") return TextFile(Path.Combine(GameDataDir, "localization"), seg[1]);
            if (get && r.Path == "server/time") return Time(r);
            if (seg[0] == "admin") return AdminRoute(r, seg);   // an admin session, not a player's (Server.Admin.cs)

            // Routes of a player.
            bool known =
                (get && r.Path == "players") ||
                (post && seg.Length == 3 && seg[0] == "players" && seg[1] == "variants" && (seg[2] == "config" || seg[2] == "store")) ||
                (get && r.Path == "guilds") ||
                (get && seg.Length == 2 && seg[0] == "guilds" && State.Guilds.ContainsKey(seg[1])) ||
                (get && r.Path == "mainMenu") ||
                (post && seg.Length >= 2 && seg[0] == "sessions");

            string sessionID;
            r.Headers.TryGetValue(SESSION_HEADER, out sessionID);
            Player p = State.PlayerForSession(sessionID);
            if (p == null) return Error(401, "SESSION_EXPIRED", "Unknown session " + sessionID);
            p.lastActiveDate = GameState.Now();
            if (!known)
            {
                foreach (AreaRoutes area in areaRoutes)
                {
                    Reply reply = area(r, seg, p);
                    if (reply != null) return reply;
                }
                return Error(404, "NOT_FOUND", "No route for " + r.Method + " /" + r.Path);
            }

            if (r.Path == "players") return Json(PlayerResponse(p));
            if (seg[0] == "players")
            {
                string variantID;
                r.Query.TryGetValue("variantID", out variantID);
                if (seg[2] == "config") p.configVariant = variantID; else p.storeVariant = variantID;
                return Json(new Dictionary<string, object>());
            }
            if (r.Path == "guilds") return Json(GuildResponse(State.GuildOf(p)));
            if (seg[0] == "guilds") return Json(GuildResponse(State.Guilds[seg[1]]));
            if (r.Path == "mainMenu") return Json(MainMenu(p));
            return Json(new Dictionary<string, object>());   // sessions/*: recorded in Received
        }

        Reply Auth(ReceivedRequest r)
        {
            JsonData req = JsonMapper.ToObject(r.Body);
            List<string[]> credentials = new List<string[]>();
            if (Has(req, "auths") && req["auths"].IsArray)
            {
                foreach (JsonData a in req["auths"])
                {
                    string type = Str(a, "authType");
                    string id = !string.IsNullOrEmpty(Str(a, "expectedUserID")) ? Str(a, "expectedUserID") : Str(a, "credentials");
                    if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(id)) credentials.Add(new[] { type, id });
                }
            }
            if (credentials.Count == 0) return Error(400, "NO_CREDENTIALS", "auth needs at least one credential");

            Player p = State.Authenticate(credentials, Str(req, "newPlayerSuggestedName"), Str(req, "language"));
            if (p.banned) return Error(403, "ERR_UNDER_PERMANENT_BAN", "ERR_UNDER_PERMANENT_BAN");
            p.lastActiveDate = GameState.Now();
            return Json(new Dictionary<string, object> { { "sessionID", State.NewSession(p) }, { "playerID", p.id } });
        }

        static bool Has(JsonData d, string key)
        {
            return d != null && d.IsObject && d.Keys.Contains(key) && d[key] != null;
        }

        internal static string Str(JsonData d, string key)
        {
            return Has(d, key) && d[key].IsString ? (string)d[key] : null;
        }

        // Short content hash: a file's version changes when its text does.
        static string Hash(string text)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 12).ToLowerInvariant();
        }

        // The versions of the game definition files present and of the whole configuration (those and the
        // localization files), read again only when one of those files has changed (last-write time or size).
        class ConfigVersions
        {
            public string stamp;
            public List<KeyValuePair<string, string>> gameDefs = new List<KeyValuePair<string, string>>();
            public string configuration;
        }

        ConfigVersions versions;

        ConfigVersions Versions()
        {
            string loc = Path.Combine(GameDataDir, "localization");
            string[] locFiles = Directory.Exists(loc) ? Directory.GetFiles(loc).OrderBy(f => f).ToArray() : new string[0];
            string stamp = string.Join("|", GameDefFiles.Values.Select(f => Path.Combine(GameDataDir, f)).Concat(locFiles)
                .Select(f => new FileInfo(f)).Select(f => f.Exists ? f.FullName + ":" + f.LastWriteTimeUtc.Ticks + ":" + f.Length : ""));
            if (versions != null && versions.stamp == stamp) return versions;

            ConfigVersions v = new ConfigVersions { stamp = stamp };
            foreach (KeyValuePair<string, string> d in GameDefFiles)
            {
                string file = Path.Combine(GameDataDir, d.Value);
                if (File.Exists(file)) v.gameDefs.Add(new KeyValuePair<string, string>(d.Key, Hash(File.ReadAllText(file))));
            }
            string locText = string.Join("|", locFiles.Select(File.ReadAllText));
            v.configuration = Hash(string.Join(",", v.gameDefs.Select(d => d.Key + "=" + d.Value)) + locText);
            return versions = v;
        }

        Reply Configuration(string baseUrl)
        {
            ConfigVersions v = Versions();
            string version = v.configuration;
            List<object> gameDefs = new List<object>();
            foreach (KeyValuePair<string, string> d in v.gameDefs)
                gameDefs.Add(new Dictionary<string, object> { { "id", d.Key }, { "url", baseUrl + "gamedata/" + GameDefFiles[d.Key] }, { "version", d.Value } });

            Dictionary<string, object> resp = new Dictionary<string, object> { { "version", version } };
            foreach (string platform in new[] { "android", "iOS", "windows", "osx" })
            {
                resp[platform + "AssetBundleVersion"] = version;
                resp[platform + "AssetBundlePath"] = baseUrl + "assetbundles/";
            }
            resp["localizationPath"] = baseUrl + "localization/";
            resp["localizationVersion"] = version;
            resp["gameDefs"] = gameDefs;
            resp["gameDefsVersion"] = version;
            return Json(resp);
        }

        // A game definitions file of GameData/, as the client downloads it.
        JsonData GameData(string file)
        {
            return JsonMapper.ToObject(File.ReadAllText(Path.Combine(GameDataDir, file)));
        }

        static Reply TextFile(string dir, string name)
        {
            string file = Path.Combine(dir, name);
            if (name.Contains("..") || !File.Exists(file)) return Error(404, "NOT_FOUND", "No file " + name);
            return new Reply
            {
                Body = File.ReadAllText(file),
                ContentType = name.EndsWith(".json") ? "application/json" : "text/plain",
            };
        }

        static Reply Time(ReceivedRequest r)
        {
            string clientTime;
            long t;
            if (!r.Query.TryGetValue("clientTime", out clientTime) || !long.TryParse(clientTime, out t))
                return Error(400, "BAD_REQUEST", "clientTime must be a number");
            return Json(new Dictionary<string, object> { { "clientRequestTime", t }, { "serverTime", GameState.Now() } });
        }

        // The fields PlayerInfo and GetPlayerResponse share, then the given ones.
        static Dictionary<string, object> PlayerFields(Player p, Dictionary<string, object> more)
        {
            Dictionary<string, object> d = new Dictionary<string, object>
            {
                { "id", p.id }, { "name", p.name }, { "level", p.level }, { "friendCode", p.friendCode },
                { "isRegisteredForIslandPvP", p.isRegisteredForIslandPvP }, { "lastActiveDate", p.lastActiveDate },
            };
            foreach (KeyValuePair<string, object> kv in more) d.Add(kv.Key, kv.Value);
            return d;
        }

        // PlayerInfo, with the player's PvP squad (none where the player has set none).
        Dictionary<string, object> PlayerInfo(Player p)
        {
            Guild g = State.GuildOf(p);
            List<string> squad = p.priorSquads.GetValueOrDefault(PvpSquadKey) ?? new List<string>();
            return PlayerFields(p, new Dictionary<string, object>
            {
                { "guildID", p.guildID }, { "guildName", g == null ? null : g.name }, { "pvpSquad", p.cards.Where(c => squad.Contains(c.cardID)).ToList() },
            });
        }

        // GuildInfo
        Dictionary<string, object> GuildInfo(Guild g)
        {
            if (g == null) return null;
            Func<IEnumerable<string>, List<object>> infos = ids =>
                ids.Where(State.Players.ContainsKey).Select(id => (object)PlayerInfo(State.Players[id])).ToList();
            return new Dictionary<string, object>
            {
                { "id", g.id }, { "name", g.name }, { "motto", g.motto }, { "accessType", g.accessType },
                { "owner", State.Players.ContainsKey(g.ownerID) ? PlayerInfo(State.Players[g.ownerID]) : null },
                { "admins", infos(g.adminIDs) }, { "members", infos(g.memberIDs) }, { "memberCount", g.memberIDs.Count },
                { "invitations", Invites(g.invitations) }, { "requests", Invites(g.requests) },
            };
        }

        // GetGuildResponse
        Dictionary<string, object> GuildResponse(Guild g)
        {
            return new Dictionary<string, object> { { "guild", GuildInfo(g) }, { "guildCurrentLeaderboardEntry", g == null ? null : LeaderboardEntry(g) } };
        }

        // GetPlayerResponse
        Dictionary<string, object> PlayerResponse(Player p)
        {
            return PlayerFields(p, new Dictionary<string, object>
            {
                { "banned", p.banned }, { "maintenanceMode", false },
                { "islandPvpTierNumber", p.islandPvpTierNumber }, { "islandPvpShardID", p.islandPvpShardID },
                { "islandPvpRank", p.islandPvpRank }, { "islandPvpTierVersion", p.islandPvpTierVersion },
                { "islandSetsByTerritory", p.islandSetsByTerritory },
                { "inventory", p.inventory }, { "cards", p.cards }, { "missions", p.missions },
                { "guild", GuildInfo(State.GuildOf(p)) }, { "priorSquads", p.priorSquads }, { "quests", p.quests },
                { "ftueProgress", p.ftueProgress }, { "currentBattle", p.currentBattle },
                { "numDailyRewardsClaimed", p.numDailyRewardsClaimed }, { "lastDailyRewardClaimedDate", p.lastDailyRewardClaimedDate },
                { "dailyPurchaseCounts", p.dailyPurchaseCounts }, { "lastDailyPurchaseCountResetDate", p.lastDailyPurchaseCountResetDate },
                { "lifetimePurchaseCounts", p.lifetimePurchaseCounts }, { "boundAccounts", p.boundAccounts },
                { "dailyQuestPlayerLevel", p.dailyQuestPlayerLevel }, { "dailyQuestPlayerLevelLastReset", p.dailyQuestPlayerLevelLastReset },
            });
        }

        // MainMenuResponse: the guild, the island PvP reward state (registered players only) and the inbox.
        Dictionary<string, object> MainMenu(Player p)
        {
            Dictionary<string, object> pvp = null;
            if (p.isRegisteredForIslandPvP)
                pvp = new Dictionary<string, object> { { "rewardState", IslandRewardState(p) } };
            return new Dictionary<string, object>
            {
                { "getGuildResponse", GuildResponse(State.GuildOf(p)) },
                { "getIslandPvpRewardsStateResponse", pvp },
                { "getInboxItemsResponse", new Dictionary<string, object> { { "inboxItems", State.Inbox(p) } } },
            };
        }
    }
}
