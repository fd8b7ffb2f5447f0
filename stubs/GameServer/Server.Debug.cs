// Stand-in for the game server: the debug routes that DebugCommandsView calls, applied to the state the
// stand-in keeps, so that the next GET players shows them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        Reply DebugRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            if (seg[0] != "debug") return null;
            string path = r.Path.Substring("debug/".Length);
            JsonData body = r.Body.Length > 0 ? JsonMapper.ToObject(r.Body) : null;
            string value;

            if (path == "account/unlink" || (seg.Length == 4 && path.StartsWith("account/unlink/", StringComparison.Ordinal)))
            {
                string type = seg.Length == 4 ? seg[3] : null;
                foreach (string key in State.Accounts.Where(a => a.Value == p.id && (type == null || a.Key.StartsWith(type + ":", StringComparison.Ordinal))).Select(a => a.Key).ToList())
                    State.Accounts.Remove(key);
                p.boundAccounts.RemoveAll(t => type == null || t == type);
                return Json(new Dictionary<string, object>());
            }

            switch (path)
            {
                case "currency":
                    int quantity;
                    if (!r.Query.TryGetValue("currencyType", out value) || !int.TryParse(r.Query.GetValueOrDefault("quantity"), out quantity))
                        return Error(400, "BAD_REQUEST", "currencyType and quantity are needed");
                    GameState.Add(p, value, quantity);
                    return Json(new Dictionary<string, object> { { "resultInventory", p.inventory } });
                case "removeMissionAttempts":
                    foreach (InventoryItem item in p.inventory.Where(i => i.itemName.StartsWith("MISSION_ATTEMPT:", StringComparison.Ordinal)))
                        item.itemQuantity = 0;
                    return Json(new Dictionary<string, object>());
                case "missions":
                    foreach (JsonData mission in GameData("CampaignDefinitions.json")["missions"])
                    {
                        string id = (string)mission["id"];
                        MissionState state = p.missions.FirstOrDefault(m => m.missionDefID == id);
                        if (state == null) p.missions.Add(state = new MissionState { missionDefID = id });
                        state.stars = 3;
                    }
                    return Json(new Dictionary<string, object>());
                case "card":
                    return DebugAddCard(p, r.Query.GetValueOrDefault("cardID"));
                case "card/remove":
                    p.cards.RemoveAll(c => c.cardID == r.Query.GetValueOrDefault("cardID"));
                    p.inventory.RemoveAll(i => i.itemName == "CARD:" + r.Query.GetValueOrDefault("cardID"));
                    return Json(new Dictionary<string, object>());
                case "card/update":
                    foreach (Card card in JsonMapper.ToObject<List<Card>>(body["cards"].ToJson()))
                    {
                        int index = p.cards.FindIndex(c => c.cardID == card.cardID);
                        if (index < 0) return Error(400, "CARD_NOT_OWNED", "No card " + card.cardID);
                        p.cards[index] = card;
                    }
                    return Json(new Dictionary<string, object>());
                case "quests":
                    QuestProgress quest = JsonMapper.ToObject<QuestProgress>(r.Body);
                    p.quests.RemoveAll(q => q.questID == quest.questID);
                    quest.lastUpdatedDate = GameState.Now();
                    p.quests.Add(quest);
                    return Json(new Dictionary<string, object>
                    {
                        { "quests", p.quests }, { "dailyQuestPlayerLevel", p.dailyQuestPlayerLevel },
                        { "dailyQuestPlayerLevelLastReset", p.dailyQuestPlayerLevelLastReset },
                    });
                case "inboxItems":
                    // The client sends its own dates, which the server sets.
                    ((System.Collections.IDictionary)body["item"]).Remove("datePosted");
                    ((System.Collections.IDictionary)body["item"]).Remove("dateExpires");
                    InboxItem mail = JsonMapper.ToObject<InboxItem>(body["item"].ToJson());
                    bool global = (bool)body["isGlobalItem"];
                    long now = GameState.Now();
                    foreach (Player to in global ? State.Players.Values.ToList() : new List<Player> { p })
                    {
                        InboxItem copy = JsonMapper.ToObject<InboxItem>(JsonMapper.ToJson(mail));
                        copy.itemID = Guid.NewGuid().ToString();
                        copy.datePosted = now;
                        if (body["durationHours"] != null) copy.dateExpires = now + (int)body["durationHours"] * 3600000L;
                        to.inbox.Add(copy);
                    }
                    return Json(new Dictionary<string, object> { { "inboxItems", State.Inbox(p) } });
                case "testRNG":
                    long seed = Random.Shared.NextInt64();
                    LinearRandom rng = new LinearRandom(seed);
                    List<int> ints = Enumerable.Range(0, 10).Select(i => rng.NextInt()).ToList();
                    List<double> doubles = Enumerable.Range(0, 10).Select(i => rng.NextDouble()).ToList();
                    return Json(new Dictionary<string, object> { { "seed", seed }, { "ints", ints }, { "doubles", doubles } });
                case "error":
                    return Error(500, "DEBUG_ERROR", "The error the debug panel asked for");
                case "guilds/fillUp":
                    Guild guild = State.GuildOf(p);
                    if (guild == null) return Error(400, "ERR_NO_GUILD", "The player has no guild");
                    int max = (int)GameData("GuildRules.json")["maxMemberCount"];
                    while (guild.memberIDs.Count < max)
                    {
                        Player bot = State.NewPlayer("Member " + (guild.memberIDs.Count + 1), p.language);
                        bot.guildID = guild.id;
                        if (!guild.memberIDs.Contains(bot.id)) guild.memberIDs.Add(bot.id);   // a new player may have joined it already
                    }
                    return Json(new Dictionary<string, object>());
                case "variants":
                    return Json(new Dictionary<string, object> { { "variants", State.ConfigVariants } });
            }
            return null;
        }

        // A new card as the client builds it when the add succeeds: no xp, every skill at 1, the first
        // evolution, equipment level 1 and no equipment.
        Reply DebugAddCard(Player p, string cardID)
        {
            Card card = NewCard(cardID);
            if (card == null) return Error(400, "NO_SUCH_CARD", "No card definition " + cardID);
            if (p.cards.Any(c => c.cardID == cardID)) return Error(400, "CARD_ALREADY_OWNED", cardID);
            p.cards.Add(card);
            GameState.Add(p, "CARD:" + cardID, 1);
            return Json(new Dictionary<string, object>());
        }

        // The seeded linear congruential generator the client checks the server's sequence against.
        class LinearRandom
        {
            const long Multiplier = 0x5DEECE66DL, Addend = 0xBL, Mask = (1L << 48) - 1;
            long state;

            public LinearRandom(long seed) { state = (seed ^ Multiplier) & Mask; }

            int Next(int bits)
            {
                state = (state * Multiplier + Addend) & Mask;
                return (int)((ulong)state >> (48 - bits));
            }

            public int NextInt() { return Next(32); }

            public double NextDouble() { return (((long)Next(26) << 27) + Next(27)) * (1.0 / (1L << 53)); }
        }
    }
}
