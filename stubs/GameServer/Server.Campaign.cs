// Stand-in for the game server's campaign battle routes: borrowable heroes and the guild borrow reset, the start
// of a mission (its energy cost, the combat seed, the battle kept as the player's current battle), its end (the
// stars and attempt recorded, the mission's rewards, the battle and a win counted for quests), the auto-completion
// of a mastered mission and the reset of a mission's attempt tickets. Costs and rewards come from GameData
// (CampaignDefinitions, CardRules, GameRules, CardDefinitions); the combat itself runs in the client. A loot group
// gives its most likely entry.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        // A new battle is refused this soon after the player's previous start.
        const long BattleCooldownMillis = 2000;
        static readonly Random seeds = new Random();
        // BorrowCardType, sent as its number.
        enum BorrowType { FEATURED, GUILDMATE }

        Reply CampaignRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            bool get = r.Method == "GET", post = r.Method == "POST";
            string missionID;
            r.Query.TryGetValue("missionID", out missionID);
            if (get && r.Path == "battles/borrow") return Borrowables(p, missionID);
            if (post && r.Path == "battles/borrow/reset") return ResetBorrows(p, JsonMapper.ToObject(r.Body));
            if (post && r.Path == "battles/start") return StartBattle(p, JsonMapper.ToObject(r.Body));
            if (post && r.Path == "battles/end") return EndBattle(p, JsonMapper.ToObject(r.Body));
            if (post && r.Path == "battles/auto") return AutoComplete(p, missionID, r.Query.ContainsKey("times") ? int.Parse(r.Query["times"]) : 1);
            if (post && r.Path == "players/mission/reset") return ResetAttempts(p, missionID);
            return null;
        }

        static double Num(JsonData d) { return double.Parse(d.ToString(), System.Globalization.CultureInfo.InvariantCulture); }

        static JsonData Find(JsonData list, string key, string value)
        {
            foreach (JsonData d in list) if (Str(d, key) == value) return d;
            return null;
        }

        // The mission, its sector and its campaign, or null for an unknown mission.
        static JsonData[] Mission(JsonData campaigns, string missionID)
        {
            JsonData mission = missionID == null ? null : Find(campaigns["missions"], "id", missionID);
            if (mission == null) return null;
            JsonData sector = Find(campaigns["sectors"], "id", Str(mission, "sectorID"));
            return new[] { mission, sector, Find(campaigns["campaigns"], "id", Str(sector, "campaignID")) };
        }

        // Gems are held as GemEarned + GemPaid.
        static int Amount(Player p, string name)
        {
            if (name == "Gem") return Amount(p, "GemEarned") + Amount(p, "GemPaid");
            InventoryItem item = p.inventory.FirstOrDefault(i => i.itemName == name);
            return item == null ? 0 : item.itemQuantity;
        }

        // Takes the costs (JSON {currency, quantity} entries, each times n) when all are held, and notes the items moved.
        static bool Pay(Player p, IEnumerable<JsonData> costs, int n, HashSet<string> changed)
        {
            List<JsonData> list = costs.ToList();
            if (list.Any(c => Amount(p, Str(c, "currency")) < (int)c["quantity"] * n)) return false;
            foreach (JsonData c in list)
                foreach (InventoryItem paid in StorePay(p, Str(c, "currency"), (int)c["quantity"] * n)) changed.Add(paid.itemName);
            return true;
        }

        // InventoryInfo entries of the items named.
        static List<object> Inventory(Player p, IEnumerable<string> names)
        {
            return names.Select(n => (object)GameState.Add(p, n, 0)).ToList();
        }

        static bool SameDay(long then, int resetHour)
        {
            Func<long, DateTime> day = t => DateTimeOffset.FromUnixTimeMilliseconds(t).UtcDateTime.AddHours(-resetHour).Date;
            return day(then) == day(GameState.Now());
        }

        // Guildmate borrows left today (CardRules' daily limit).
        int GuildBorrowsLeft(Player p, JsonData cardRules)
        {
            if (!SameDay(p.guildBorrowsDate, (int)cardRules["borrowCardGuildmateLimitPerPlayerPerDayResetHour"])) p.guildBorrowsToday = 0;
            return (int)cardRules["borrowCardGuildmateLimitPerPlayerPerDay"] - p.guildBorrowsToday;
        }

        List<Player> Guildmates(Player p)
        {
            Guild g = State.GuildOf(p);
            return g == null ? new List<Player>() : g.memberIDs.Where(id => id != p.id && State.Players.ContainsKey(id)).Select(id => State.Players[id]).ToList();
        }

        // BorrowCardResponse: the sector's featured cards, and the guildmates' cards while borrows are left today.
        Reply Borrowables(Player p, string missionID)
        {
            JsonData[] m = Mission(GameData("CampaignDefinitions.json"), missionID);
            if (m == null) return Error(404, "ERR_INVALID_MISSION", "No mission " + missionID);
            JsonData cardRules = GameData("CardRules.json");
            List<object> borrowables = new List<object>();
            foreach (JsonData cardID in m[1]["borrowableCards"])
                borrowables.Add(new Dictionary<string, object> { { "borrowCardType", (int)BorrowType.FEATURED }, { "card", NewCard((string)cardID) }, { "player", null } });
            bool left = GuildBorrowsLeft(p, cardRules) > 0;
            foreach (Player mate in left ? Guildmates(p) : new List<Player>())
                foreach (Card card in mate.cards)
                    borrowables.Add(new Dictionary<string, object> { { "borrowCardType", (int)BorrowType.GUILDMATE }, { "card", card }, { "player", PlayerInfo(mate) } });
            return Json(new Dictionary<string, object>
            {
                { "borrowables", borrowables }, { "canBuyGuildBorrowCountReset", State.GuildOf(p) != null && !left },
            });
        }

        // ResetBorrowCardsRequest: buys back today's guildmate borrows, paid in the named currency.
        Reply ResetBorrows(Player p, JsonData req)
        {
            JsonData cardRules = GameData("CardRules.json");
            if (State.GuildOf(p) == null) return Error(400, "ERR_NO_GUILD", "The player is in no guild");
            if (Guildmates(p).Count == 0) return Error(400, "ERR_NO_GUILDMATE", "The guild has no other member");
            if (GuildBorrowsLeft(p, cardRules) > 0) return Error(400, "ERR_BORROW_OPTIONS_AVAILABLE", "Guildmate borrows are left today");
            HashSet<string> changed = new HashSet<string>();
            IEnumerable<JsonData> cost = cardRules["borrowCardGuildmateLimitPerPlayerPerDayResetCost"].Cast<JsonData>()
                .Where(c => Str(c, "currency") == Str(req, "costCurrencyName"));
            if (!cost.Any() || !Pay(p, cost, 1, changed)) return Error(400, "ERR_NOT_ENOUGH_CURRENCY", "Cannot pay the borrow reset");
            p.guildBorrowsToday = 0;
            return Json(new Dictionary<string, object> { { "resultInventory", Inventory(p, changed) } });
        }

        // StartMissionRequest -> StartMissionResponse: the sector's cost taken, the battle kept until battles/end.
        Reply StartBattle(Player p, JsonData req)
        {
            JsonData[] m = Mission(GameData("CampaignDefinitions.json"), Str(req, "missionID"));
            if (m == null) return Error(404, "ERR_INVALID_MISSION", "No mission " + Str(req, "missionID"));
            long now = GameState.Now();
            if (now - p.lastBattleStart < BattleCooldownMillis) return Error(429, "ERR_BATTLE_COOLDOWN", "A battle was started just now");
            if (m[2].Keys.Contains("attemptTicket") && AttemptTickets(p, m) <= 0) return Error(400, "ERR_NO_ATTEMPTS_LEFT", "No attempts left today");
            HashSet<string> changed = new HashSet<string>();
            if (!Pay(p, m[1]["cost"].Cast<JsonData>(), 1, changed)) return Error(400, "ERR_NOT_ENOUGH_CURRENCY", "Not enough energy for the mission");
            if (Has(req, "borrowedCardType") && req["borrowedCardType"].ToString() == ((int)BorrowType.GUILDMATE).ToString())
            {
                GuildBorrowsLeft(p, GameData("CardRules.json"));
                p.guildBorrowsToday++;
                p.guildBorrowsDate = now;
            }
            p.priorSquads[Str(m[2], "id")] = req["cards"].Cast<JsonData>().Select(c => (string)c).ToList();
            p.lastBattleStart = now;
            p.currentBattle = new BattleRecord { missionID = Str(m[0], "id"), seed = seeds.Next(1, int.MaxValue) };
            return Json(new Dictionary<string, object> { { "seed", p.currentBattle.seed }, { "resultInventory", Inventory(p, changed) } });
        }

        // CompleteMissionRequest -> CompleteMissionResponse: the player's current battle ends; a win (stars > 0)
        // records the stars, uses an attempt of a limited mission and gives the rewards (the first-time ones too).
        Reply EndBattle(Player p, JsonData req)
        {
            string missionID = Str(req, "missionID");
            JsonData[] m = Mission(GameData("CampaignDefinitions.json"), missionID);
            if (m == null) return Error(404, "ERR_INVALID_MISSION", "No mission " + missionID);
            if (p.currentBattle == null || p.currentBattle.missionID != missionID) return Error(400, "ERR_NO_BATTLE", "No battle of " + missionID + " in progress");
            int stars = (int)req["stars"];
            MissionState state = p.missions.FirstOrDefault(s => s.missionDefID == missionID);
            if (state == null) p.missions.Add(state = new MissionState { missionDefID = missionID });
            p.currentBattle = null;
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (stars > 0)
            {
                List<string> tables = state.stars == 0 ? new List<string> { "firstTimeRewardsLootTable", "rewardsLootTable" } : new List<string> { "rewardsLootTable" };
                state.stars = Math.Max(state.stars, Math.Min(stars, 3));
                result = Rewards(p, m, tables, 1);
            }
            else result = Rewards(p, m, new List<string>(), 1);
            result["missionInfo"] = new Dictionary<string, object> { { "missionDefID", missionID }, { "stars", state.stars } };
            return Json(CountBattles(result, p, missionID, stars > 0, 1));
        }

        // The quests of campaign battles, counted `times` times: every battle ended, and a win of the mission.
        Dictionary<string, object> CountBattles(Dictionary<string, object> response, Player p, string missionID, bool won, int times)
        {
            if (won) CountQuests(response, p, "Campaign_WinMission", times, new Dictionary<string, string> { { "missionID", missionID } });
            return CountQuests(response, p, "Combat_AnyBattle", times);
        }

        // battles/auto: a mission of three stars completed `times` times at once, paid in energy and sim tickets.
        Reply AutoComplete(Player p, string missionID, int times)
        {
            JsonData[] m = Mission(GameData("CampaignDefinitions.json"), missionID);
            if (m == null) return Error(404, "ERR_INVALID_MISSION", "No mission " + missionID);
            MissionState state = p.missions.FirstOrDefault(s => s.missionDefID == missionID);
            if (times < 1 || state == null || state.stars < 3) return Error(400, "ERR_MISSION_NOT_MASTERED", "Only a mission of three stars is simulated");
            if (m[2].Keys.Contains("attemptTicket") && AttemptTickets(p, m) < times) return Error(400, "ERR_NO_ATTEMPTS_LEFT", "Not enough attempts left today");
            HashSet<string> changed = new HashSet<string>();
            List<JsonData> cost = m[1]["cost"].Cast<JsonData>().ToList();
            cost.Add(JsonMapper.ToObject("{\"currency\": \"SimTicket\", \"quantity\": 1}"));
            if (!Pay(p, cost, times, changed)) return Error(400, "ERR_NOT_ENOUGH_CURRENCY", "Not enough energy or sim tickets");
            Dictionary<string, object> result = Rewards(p, m, new List<string> { "rewardsLootTable" }, times);
            result["resultInventory"] = Inventory(p, changed.Concat(((List<object>)result["resultInventory"]).Select(i => ((InventoryItem)i).itemName)).Distinct());
            result["missionInfo"] = new Dictionary<string, object> { { "missionDefID", missionID }, { "stars", state.stars } };
            return Json(CountBattles(result, p, missionID, true, times));
        }

        // The rewards of the loot tables named (each group's most likely entry, scaled as GameRules scales the
        // campaign), given `times` times; a limited mission's attempt ticket is used for each time. Returns the
        // CompleteMissionResponse fields but missionInfo.
        Dictionary<string, object> Rewards(Player p, JsonData[] m, List<string> tables, int times)
        {
            List<object> rewards = new List<object>(), unlocked = new List<object>();
            HashSet<string> changed = new HashSet<string>();
            JsonData scale = null;
            foreach (JsonData s in GameData("GameRules.json")["scales"]) if (Str(s, "campaign") == Str(m[2], "id")) scale = s;
            foreach (string table in tables)
                foreach (JsonData group in m[0][table]["entries"])
                {
                    JsonData entry = group.Cast<JsonData>().OrderByDescending(e => Num(e["weight"])).First();
                    string name = Str(entry, "itemName");
                    int quantity = (int)entry["itemQuantity"] * times;
                    string key = name == "Gold" ? "gold" : name == "XP" ? "xp" : null;
                    if (scale != null && key != null && scale.Keys.Contains(key)) quantity = (int)(quantity * Num(scale[key]));
                    if (name == "None" || quantity <= 0) continue;
                    if (name.StartsWith("CARD:") && p.cards.Any(c => c.cardID == name.Substring(CardPrefix.Length))) continue;
                    if (name.StartsWith("CARD:"))
                    {
                        Card card = NewCard(name.Substring(CardPrefix.Length));
                        if (card == null) continue;
                        p.cards.Add(card);
                        unlocked.Add(card);
                        quantity = 1;
                    }
                    string held = Credited(name);
                    GameState.Add(p, held, quantity);
                    changed.Add(held);
                    rewards.Add(new Dictionary<string, object> { { "itemName", held }, { "itemQuantity", quantity } });
                }
            if (tables.Count > 0 && m[2].Keys.Contains("attemptTicket"))
            {
                InventoryItem ticket = GameState.Add(p, AttemptTicketName(m), 0);
                ticket.itemQuantity = AttemptTickets(p, m) - times;
                ticket.lastRechargeTime = GameState.Now();
                changed.Add(ticket.itemName);
            }
            return new Dictionary<string, object>
            {
                { "inventoryRewards", rewards }, { "unlockedCards", unlocked }, { "resultInventory", Inventory(p, changed) },
            };
        }

        // The campaign's attempt ticket item: one per campaign when its tickets are shared, else one per mission.
        static string AttemptTicketName(JsonData[] m)
        {
            bool shared = m[2].Keys.Contains("attemptTicketsAreShared") && (bool)m[2]["attemptTicketsAreShared"];
            return "MISSION_ATTEMPT:" + Str(shared ? m[2] : m[0], "id");
        }

        // The attempts left: the full daily number when the ticket was never used or not since the reset hour.
        int AttemptTickets(Player p, JsonData[] m)
        {
            JsonData ticket = m[2]["attemptTicket"];
            InventoryItem item = p.inventory.FirstOrDefault(i => i.itemName == AttemptTicketName(m));
            if (item == null || item.lastRechargeTime == null || !SameDay(item.lastRechargeTime.Value, ResetHour(Str(ticket, "resetHour")))) return (int)ticket["maxDaily"];
            return item.itemQuantity;
        }

        static int ResetHour(string resetHour)
        {
            TimeSpan t;
            return TimeSpan.TryParse(resetHour, out t) ? t.Hours : 0;
        }

        // players/mission/reset: the attempt tickets full again, for the reset cost scaled by today's resets.
        Reply ResetAttempts(Player p, string missionID)
        {
            JsonData[] m = Mission(GameData("CampaignDefinitions.json"), missionID);
            if (m == null) return Error(404, "ERR_INVALID_MISSION", "No mission " + missionID);
            if (!m[2].Keys.Contains("attemptTicket")) return Error(400, "ERR_NOT_LIMITED", "The mission's attempts are not limited");
            JsonData ticket = m[2]["attemptTicket"];
            string key = "attemptTicketReset:" + AttemptTicketName(m).Substring("MISSION_ATTEMPT:".Length);
            if (p.lastDailyPurchaseCountResetDate == null || !SameDay(p.lastDailyPurchaseCountResetDate.Value, 0))
            {
                p.dailyPurchaseCounts.Clear();
                p.lastDailyPurchaseCountResetDate = GameState.Now();
            }
            int done = p.dailyPurchaseCounts.ContainsKey(key) ? p.dailyPurchaseCounts[key] : 0;
            int multiplier = 1;
            if (ticket.Keys.Contains("resetCostDailyMultiplierPerPurchase") && ticket["resetCostDailyMultiplierPerPurchase"].Count > 0)
                multiplier = (int)ticket["resetCostDailyMultiplierPerPurchase"][Math.Min(done, ticket["resetCostDailyMultiplierPerPurchase"].Count - 1)];
            HashSet<string> changed = new HashSet<string>();
            if (!Pay(p, ticket["resetCost"].Cast<JsonData>(), multiplier, changed)) return Error(400, "ERR_NOT_ENOUGH_CURRENCY", "Cannot pay the attempts reset");
            InventoryItem item = GameState.Add(p, AttemptTicketName(m), 0);
            item.itemQuantity = (int)ticket["maxDaily"];
            item.lastRechargeTime = GameState.Now();
            changed.Add(item.itemName);
            p.dailyPurchaseCounts[key] = done + 1;
            return Json(new Dictionary<string, object> { { "resultInventory", Inventory(p, changed) } });
        }
    }
}
