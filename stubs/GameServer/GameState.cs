// Stand-in for the game server: the state it keeps in memory (players, accounts, sessions, guilds, inbox,
// quests), seeded from the data files beside it (Data/*.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class GameState
    {
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public readonly Dictionary<string, Guild> Guilds = new Dictionary<string, Guild>();
        // "<authType>:<credentials>" -> player id
        public readonly Dictionary<string, string> Accounts = new Dictionary<string, string>();
        // session id -> player id
        public readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        // The configuration variants a player can be put in (Data/configVariants.json).
        public readonly List<string> ConfigVariants;

        // The template of a new player (Data/newPlayer.json) and the inbox items every new player gets (Data/inbox.json).
        readonly string newPlayerJson;
        readonly string newPlayerInboxJson;
        long nextFriendCode = 100000000001;

        static GameState()
        {
            JsonMapper.RegisterImporter<int, long>(value => value);
        }

        public GameState(string dataDir)
        {
            newPlayerJson = File.ReadAllText(Path.Combine(dataDir, "newPlayer.json"));
            newPlayerInboxJson = File.ReadAllText(Path.Combine(dataDir, "inbox.json"));
            ConfigVariants = JsonMapper.ToObject<List<string>>(File.ReadAllText(Path.Combine(dataDir, "configVariants.json")));
            Admins = JsonMapper.ToObject<List<AdminLogin>>(File.ReadAllText(Path.Combine(dataDir, "admins.json")));

            foreach (Player p in JsonMapper.ToObject<List<Player>>(File.ReadAllText(Path.Combine(dataDir, "players.json"))))
            {
                Complete(p);
                Players[p.id] = p;
            }
            foreach (Guild g in JsonMapper.ToObject<List<Guild>>(File.ReadAllText(Path.Combine(dataDir, "guilds.json"))))
            {
                g.adminIDs = g.adminIDs ?? new List<string>();
                g.memberIDs = g.memberIDs ?? new List<string>();
                if (!g.memberIDs.Contains(g.ownerID)) g.memberIDs.Insert(0, g.ownerID);
                Guilds[g.id] = g;
                foreach (string memberID in g.memberIDs)
                    if (Players.ContainsKey(memberID)) Players[memberID].guildID = g.id;
            }
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        // The player of the first credential already known; otherwise a new player from the template,
        // known from then on by every credential given.
        public Player Authenticate(List<string[]> credentials, string suggestedName, string language)
        {
            foreach (string[] c in credentials)
            {
                string playerID;
                if (Accounts.TryGetValue(c[0] + ":" + c[1], out playerID) && Players.ContainsKey(playerID))
                    return Players[playerID];
            }

            Player p = NewPlayer(suggestedName, language);
            foreach (string[] c in credentials)
            {
                Accounts[c[0] + ":" + c[1]] = p.id;
                if (!p.boundAccounts.Contains(c[0])) p.boundAccounts.Add(c[0]);
            }

            long now = Now();
            foreach (InboxItem item in JsonMapper.ToObject<List<InboxItem>>(newPlayerInboxJson))
            {
                item.itemID = Guid.NewGuid().ToString();
                item.datePosted = now;
                p.inbox.Add(item);
            }

            Guild guild;
            if (p.guildID != null && Guilds.TryGetValue(p.guildID, out guild))
                guild.memberIDs.Add(p.id);
            else
                p.guildID = null;
            return p;
        }

        // A player made from the template (its guild not joined), known from then on.
        public Player NewPlayer(string name, string language)
        {
            Player p = JsonMapper.ToObject<Player>(newPlayerJson);
            p.id = Guid.NewGuid().ToString();
            p.friendCode = (nextFriendCode++).ToString("D12");
            if (!string.IsNullOrEmpty(name)) p.name = name;
            p.language = language;
            Complete(p);
            Players[p.id] = p;
            return p;
        }

        // Adds a quantity (negative to take) to the player's item of that name, made when missing; never below 0.
        public static InventoryItem Add(Player p, string itemName, int quantity)
        {
            InventoryItem item = p.inventory.FirstOrDefault(i => i.itemName == itemName);
            if (item == null) p.inventory.Add(item = new InventoryItem { itemName = itemName });
            item.itemQuantity = Math.Max(0, item.itemQuantity + quantity);
            return item;
        }

        public string NewSession(Player p)
        {
            string sessionID = Guid.NewGuid().ToString();
            Sessions[sessionID] = p.id;
            return sessionID;
        }

        public Player PlayerForSession(string sessionID)
        {
            string playerID;
            if (sessionID != null && Sessions.TryGetValue(sessionID, out playerID)) return Players[playerID];
            return null;
        }

        public Guild GuildOf(Player p)
        {
            Guild g;
            return p.guildID != null && Guilds.TryGetValue(p.guildID, out g) ? g : null;
        }

        // 1 + the number of guilds with a higher score.
        public long GuildRank(Guild g)
        {
            return 1 + Guilds.Values.Count(other => other.score > g.score);
        }

        // Drops the expired inbox items and returns the rest.
        public List<InboxItem> Inbox(Player p)
        {
            long now = Now();
            p.inbox.RemoveAll(i => i.dateExpires != null && i.dateExpires.Value <= now);
            return p.inbox;
        }

        // Collections the client iterates are never null.
        static void Complete(Player p)
        {
            p.inventory = p.inventory ?? new List<InventoryItem>();
            p.cards = p.cards ?? new List<Card>();
            p.missions = p.missions ?? new List<MissionState>();
            p.quests = p.quests ?? new List<QuestProgress>();
            p.ftueProgress = p.ftueProgress ?? new List<FtueProgress>();
            p.priorSquads = p.priorSquads ?? new Dictionary<string, List<string>>();
            p.islandSetsByTerritory = p.islandSetsByTerritory ?? new Dictionary<string, string>();
            p.dailyPurchaseCounts = p.dailyPurchaseCounts ?? new Dictionary<string, int>();
            p.lifetimePurchaseCounts = p.lifetimePurchaseCounts ?? new Dictionary<string, int>();
            p.boundAccounts = p.boundAccounts ?? new List<string> { "ANONYMOUS" };
            p.inbox = p.inbox ?? new List<InboxItem>();
        }
    }
}
