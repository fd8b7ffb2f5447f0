// Stand-in for the game server: island PvP (islands/*, players/pvp/*, debug/islands/*), from the island tiers and
// topologies of GameData/IslandPvPRules.json and the attempt tickets of GameData/PvPRules.json. An island is a tier's
// shard; its ranks are the slots of its topology's territories, hardest territory first (playersPerTerritory of its
// difficulty each). A new player takes the best free slot of a spawnable territory; a won battle against a better
// ranked opponent swaps their slots. A territory earns its difficulty's rewardCurrencyPerPeriod each reward period,
// up to maxPendingRewardCurrencyAmount; the collected reward currency also counts as the player's trophies.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        const string PvpSquadKey = "islandPvpSquad";

        Reply PvpRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            string route = r.Method + " " + r.Path;
            JsonData body = r.Body.Length > 0 ? JsonMapper.ToObject(r.Body) : null;
            switch (route)
            {
                case "POST islands/registrations":
                    if (p.isRegisteredForIslandPvP) return Error(400, "ERR_ALREADY_REGISTERED", "Already registered for island PvP");
                    return Json(Registered(p, Join(p, 1, null)));
                case "POST players/pvp/hurry":
                    return AttemptPurchase(p, "hurryRegenCost", "hurryCostDailyMultiplierPerPurchase", "pvpHurry");
                case "POST players/pvp/reset":
                    return AttemptPurchase(p, "resetCost", "resetCostDailyMultiplierPerPurchase", "pvpReset");
            }
            if (!route.StartsWith("GET islands", StringComparison.Ordinal) && !route.StartsWith("POST islands", StringComparison.Ordinal)
                && !route.StartsWith("POST debug/islands/", StringComparison.Ordinal)) return null;
            if (!p.isRegisteredForIslandPvP) return Error(400, "ERR_NOT_REGISTERED", "The player is not registered for island PvP");

            List<Player> island = Island(p.islandPvpTierNumber.Value, p.islandPvpShardID.Value);
            switch (route)
            {
                case "POST islands/promotions":
                    JsonData next = Tier(p.islandPvpTierNumber.Value + 1);
                    if (next == null || Amount(p, "PvPTrophy") < (int)next["promotionTrophyThreshold"])
                        return Error(400, "ERR_PROMOTION_NOT_EARNED", "Not enough trophies for the next tier");
                    Accrue(p);
                    PvpLog(p, "PROMOTION", p, null);
                    long rank = Join(p, p.islandPvpTierNumber.Value + 1, null);
                    return Json(CountQuests(Registered(p, rank), p, "PvP_IslandEarnPromotion"));
                case "GET islands/opponents":
                    return Json(new Dictionary<string, object>
                    {
                        { "playerCurrentRank", p.islandPvpRank }, { "playerCurrentIslandTerritoryName", p.islandPvpTerritory },
                        { "opponents", island.Where(o => o != p).Select(Entry).ToList() },
                    });
                case "GET islands/leaderboards":
                    return Json(new Dictionary<string, object>
                    {
                        { "islandTierNumber", p.islandPvpTierNumber }, { "playerCurrentRank", p.islandPvpRank },
                        { "playerCurrentIslandTerritoryName", p.islandPvpTerritory }, { "topLeaderboardEntries", island.Select(Entry).ToList() },
                    });
                case "GET islands/trophies":
                    List<Player> byTrophies = island.OrderByDescending(o => Amount(o, "PvPTrophy")).ToList();
                    return Json(new Dictionary<string, object> { { "entries", byTrophies.Select((o, i) => new Dictionary<string, object>
                        { { "rank", i + 1 }, { "numTrophies", Amount(o, "PvPTrophy") }, { "playerInfo", PlayerInfo(o) } }).ToList() } });
                case "GET islands/activity":
                    return Json(new Dictionary<string, object> { { "entries", State.PvpLog
                        .Where(e => e.tier == p.islandPvpTierNumber && e.shardID == p.islandPvpShardID).Reverse().Take(20)
                        .Select(e => new Dictionary<string, object>
                        {
                            { "timestamp", e.timestamp }, { "type", e.type }, { "actorQuantity", e.actorQuantity },
                            { "actorPlayer", PlayerInfo(State.Players[e.actorID]) },
                            { "subjectPlayer", e.subjectID == null ? null : PlayerInfo(State.Players[e.subjectID]) },
                        }).ToList() } });
                case "GET islands/rewards":
                    return Json(new Dictionary<string, object> { { "rewardState", IslandRewardState(p) } });
                case "POST islands/rewards/claim":
                    Accrue(p);
                    if (p.islandRewardAmount <= 0) return Error(400, "ERR_NOTHING_TO_COLLECT", "No island reward to collect");
                    List<InventoryItem> items = new List<InventoryItem>
                    {
                        new InventoryItem { itemName = (string)GameData("IslandPvPRules.json")["rewardCurrency"], itemQuantity = p.islandRewardAmount },
                        new InventoryItem { itemName = "PvPTrophy", itemQuantity = p.islandRewardAmount },
                    };
                    Give(p, items);
                    p.islandRewardAmount = 0;
                    return Json(new Dictionary<string, object> { { "itemsAwarded", items }, { "newRewardsState", IslandRewardState(p) } });
                case "POST islands/battles/start":
                    return StartPvpBattle(p, body, island);
                case "POST islands/battles/end":
                    return EndPvpBattle(p, body);
                case "GET islands/battles/status":
                    return Json(new Dictionary<string, object> { { "battlesWon", p.pvpBattlesWon }, { "battlesDefended", p.pvpBattlesDefended } });
                case "POST debug/islands/setLog":
                    int amount;
                    if (!int.TryParse(r.Query.GetValueOrDefault("amount"), out amount)) return Error(400, "BAD_REQUEST", "amount must be a number");
                    Accrue(p);
                    p.islandRewardAmount = Math.Max(0, amount);
                    return Json(new Dictionary<string, object> { { "rewardState", IslandRewardState(p) } });
                case "POST debug/islands/playergen":
                    List<string[]> slots = Slots(p.islandPvpTierNumber.Value);
                    int outer = slots.Min(s => int.Parse(s[1]));
                    while (FreeRank(island, slots, s => int.Parse(s[1]) == outer) > 0)
                        island.Add(State.Players[JoinIsland(State.NewPlayer("Islander " + (island.Count + 1), p.language), p.islandPvpTierNumber.Value, p.islandPvpShardID.Value)]);
                    return Json(new Dictionary<string, object>());
            }
            return null;
        }

        Reply StartPvpBattle(Player p, JsonData body, List<Player> island)
        {
            string opponentID = Str(body, "opponentID");
            Player o = island.FirstOrDefault(x => x.id == opponentID && x != p);
            if (o == null) return Error(400, "ERR_OPPONENT_RANK_VALIDATION_FAILED", "No opponent " + opponentID + " on the player's island");
            long now = GameState.Now();
            Func<string, bool> attacked = id => State.Players.Values.Any(x => x.pvpBattleOpponentID == id && x.pvpBattleExpiry > now);
            if (attacked(p.id)) return Error(400, "ERR_PLAYER_ENGAGED", "The player is under attack");
            if (attacked(o.id) || (o.pvpBattleOpponentID != null && o.pvpBattleExpiry > now)) return Error(400, "ERR_OPPONENT_ENGAGED", "The opponent is in a battle");
            InventoryItem attempt = p.inventory.FirstOrDefault(i => i.itemName == "PvPAttempt");
            if (attempt == null || attempt.itemQuantity < 1) return Error(400, "ERR_NOT_ENOUGH_ITEMS", "No PvP attempt");

            attempt.itemQuantity--;
            if (Has(body, "cards") && body["cards"].IsArray) p.priorSquads[PvpSquadKey] = body["cards"].Cast<JsonData>().Select(c => (string)c).ToList();
            p.pvpBattleOpponentID = o.id;
            p.pvpBattleExpiry = now + (int)GameData("PvPRules.json")["pvpBattleExpiryTimeSeconds"] * 1000L;
            return Json(new Dictionary<string, object>
            {
                { "opponentEntry", Entry(o) }, { "combatExpiryTimestamp", p.pvpBattleExpiry }, { "seed", now },
                { "resultInventory", new List<InventoryItem> { attempt } },
            });
        }

        Reply EndPvpBattle(Player p, JsonData body)
        {
            string opponentID = Str(body, "opponentID");
            long now = GameState.Now();
            Player o;
            if (p.pvpBattleOpponentID == null || p.pvpBattleOpponentID != opponentID || !State.Players.TryGetValue(opponentID, out o)
                || now > p.pvpBattleExpiry + (int)GameData("PvPRules.json")["pvpBattleExpiryGracePeriodSeconds"] * 1000L)
            {
                p.pvpBattleOpponentID = null;
                return Error(400, "ERR_BATTLE_EXPIRED", "No battle in progress against " + opponentID);
            }
            p.pvpBattleOpponentID = null;
            bool won = (int)body["stars"] > 0;
            Dictionary<string, object> response = new Dictionary<string, object>();
            if (won)
            {
                p.pvpBattlesWon++;
                if (o.islandPvpRank < p.islandPvpRank)
                {
                    Accrue(p);
                    Accrue(o);
                    long rank = p.islandPvpRank.Value;
                    string territory = p.islandPvpTerritory;
                    p.islandPvpRank = o.islandPvpRank;
                    p.islandPvpTerritory = o.islandPvpTerritory;
                    o.islandPvpRank = rank;
                    o.islandPvpTerritory = territory;
                }
                PvpLog(p, "DEFEATED_OPPONENT", p, o);
                CountQuests(response, p, "PvP_WinBattle");
            }
            else
            {
                o.pvpBattlesDefended++;
                PvpLog(p, "REPELLED_ATTACK", o, p);
            }
            response["playerUpdatedLeaderboardEntry"] = Entry(p);
            response["opponentUpdatedLeaderboardEntry"] = Entry(o);
            response["newPlayerPvpWinCount"] = won ? (object)p.pvpBattlesWon : null;
            CountQuests(response, p, "PvP_DoBattle");
            return Json(CountQuests(response, p, "Combat_AnyBattle"));
        }

        // Hurry (an attempt regenerated now) or reset (the day's attempts back, maxConcurrent of them), paying the
        // attempt ticket's cost times the multiplier of the day's purchases so far (FreeTicket's pricing).
        Reply AttemptPurchase(Player p, string costKey, string multipliersKey, string countKey)
        {
            JsonData ticket = GameData("PvPRules.json")["attemptTicket"];
            int bought = p.dailyPurchaseCounts.GetValueOrDefault(countKey);
            JsonData multipliers = ticket.Keys.Contains(multipliersKey) ? ticket[multipliersKey] : null;
            int multiplier = multipliers == null || multipliers.Count == 0 ? 1 : (int)multipliers[Math.Min(bought, multipliers.Count - 1)];
            List<KeyValuePair<string, int>> costs = ticket[costKey].Cast<JsonData>()
                .Select(c => new KeyValuePair<string, int>((string)c["currency"], (int)c["quantity"] * multiplier)).ToList();
            foreach (KeyValuePair<string, int> c in costs)
                if (Amount(p, c.Key) < c.Value) return NotEnough(c.Key, c.Value);

            List<InventoryItem> result = costs.SelectMany(c => StorePay(p, c.Key, c.Value)).ToList();
            InventoryItem attempt = GameState.Add(p, "PvPAttempt", 0);
            if (countKey == "pvpHurry")
            {
                attempt.itemQuantity++;
                attempt.regeneratedSinceLastReset++;
            }
            else
            {
                attempt.itemQuantity = Math.Max(attempt.itemQuantity, (int)ticket["maxConcurrent"]);
                attempt.regeneratedSinceLastReset = 0;
            }
            attempt.lastRechargeTime = GameState.Now();
            p.dailyPurchaseCounts[countKey] = bought + 1;
            result.Add(attempt);
            return Json(new Dictionary<string, object> { { "resultInventory", result } });
        }

        // RegisterForPvpResponse of the player's (new) island.
        Dictionary<string, object> Registered(Player p, long rank)
        {
            return new Dictionary<string, object>
            {
                { "initialIslandTierNumber", p.islandPvpTierNumber }, { "initialIslandTierVersion", p.islandPvpTierVersion },
                { "initialIslandTerritoryName", p.islandPvpTerritory }, { "initialRank", rank }, { "shardID", p.islandPvpShardID },
                { "initialPvpSquad", p.priorSquads[PvpSquadKey] }, { "setsByTerritory", p.islandSetsByTerritory },
            };
        }

        // Puts the player on an island of the tier (the given shard, else the first with a free spawnable slot) in its
        // best free spawnable slot; returns the rank.
        long Join(Player p, int tier, long? shardID)
        {
            List<string[]> slots = Slots(tier);
            long shard = shardID ?? 1;
            while (shardID == null && FreeRank(Island(tier, shard), slots, s => s[2] == "True") == 0) shard++;
            long rank = FreeRank(Island(tier, shard), slots, s => s[2] == "True");
            JsonData tierDef = Tier(tier);
            p.isRegisteredForIslandPvP = true;
            p.islandPvpTierNumber = tier;
            p.islandPvpTierVersion = (string)tierDef["activeTierVersionID"];
            p.islandPvpShardID = shard;
            p.islandPvpRank = rank;
            p.islandPvpTerritory = slots[(int)rank - 1][0];
            p.islandRewardAmount = 0;
            p.islandRewardSince = GameState.Now();
            List<string> sets = GameData("SetRules.json")["pvpSets"].Cast<JsonData>().Select(s => (string)s).ToList();
            p.islandSetsByTerritory = slots.Select(s => s[0]).Distinct().Select((t, i) => new { t, i }).ToDictionary(x => x.t, x => sets[x.i % sets.Count]);
            if (!p.priorSquads.ContainsKey(PvpSquadKey)) p.priorSquads[PvpSquadKey] = p.cards.Take(3).Select(c => c.cardID).ToList();
            PvpLog(p, "JOINED", p, null);
            return rank;
        }

        /// <summary>Registers the player for island PvP on the given island (tier 1; the first with room when none); returns the player's id.</summary>
        public string JoinIsland(Player p, int tier = 1, long? shardID = null)
        {
            Join(p, tier, shardID);
            return p.id;
        }

        // The registered players of the island, by rank.
        List<Player> Island(int tier, long shard)
        {
            return State.Players.Values.Where(o => o.isRegisteredForIslandPvP && o.islandPvpTierNumber == tier && o.islandPvpShardID == shard)
                .OrderBy(o => o.islandPvpRank).ToList();
        }

        // The best free rank among the slots that pass, 0 when none is free.
        static long FreeRank(List<Player> island, List<string[]> slots, Func<string[], bool> pass)
        {
            for (int i = 0; i < slots.Count; i++)
                if (pass(slots[i]) && !island.Any(o => o.islandPvpRank == i + 1)) return i + 1;
            return 0;
        }

        JsonData Tier(int tier)
        {
            return GameData("IslandPvPRules.json")["islandTiers"].Cast<JsonData>().FirstOrDefault(t => (int)t["tierNumber"] == tier);
        }

        // The active version of the tier and its topology.
        JsonData TierVersion(int tier)
        {
            JsonData tierDef = Tier(tier);
            return tierDef["tierVersions"].Cast<JsonData>().First(v => (string)v["id"] == (string)tierDef["activeTierVersionID"]);
        }

        // The island's rank slots, in rank order: {territory, difficulty, spawnable}.
        List<string[]> Slots(int tier)
        {
            string topologyID = (string)TierVersion(tier)["referenceTopology"];
            JsonData topology = GameData("IslandPvPRules.json")["topologies"].Cast<JsonData>().First(t => (string)t["topologyID"] == topologyID);
            List<string[]> slots = new List<string[]>();
            foreach (JsonData t in topology["territoryDefinitions"].Cast<JsonData>().OrderByDescending(t => (int)t["difficulty"]))
            {
                JsonData difficulty = topology["territoryDifficulties"][(int)t["difficulty"] - 1];
                for (int i = 0; i < (int)difficulty["playersPerTerritory"]; i++)
                    slots.Add(new[] { (string)t["territoryName"], t["difficulty"].ToString(), difficulty["isSpawnable"].ToString() });
            }
            return slots;
        }

        // Adds the reward periods passed since islandRewardSince at the territory's rate, up to the maximum.
        void Accrue(Player p)
        {
            long period = (int)Tier(p.islandPvpTierNumber.Value)["rewardPeriodDurationSeconds"] * 1000L;
            long periods = (GameState.Now() - p.islandRewardSince) / period;
            p.islandRewardAmount = (int)Math.Min(MaxIslandReward(), p.islandRewardAmount + periods * RewardPerPeriod(p));
            p.islandRewardSince += periods * period;
        }

        int MaxIslandReward()
        {
            return (int)GameData("IslandPvPRules.json")["maxPendingRewardCurrencyAmount"];
        }

        int RewardPerPeriod(Player p)
        {
            int difficulty = int.Parse(Slots(p.islandPvpTierNumber.Value)[(int)p.islandPvpRank.Value - 1][1]);
            return (int)TierVersion(p.islandPvpTierNumber.Value)["difficultyDailyRewards"][difficulty - 1]["rewardCurrencyPerPeriod"];
        }

        // IslandPvpRewardStateInfo, the island reward now pending (MainMenuResponse, islands/rewards, the claim, debug).
        Dictionary<string, object> IslandRewardState(Player p)
        {
            Accrue(p);
            int perPeriod = RewardPerPeriod(p), missing = MaxIslandReward() - p.islandRewardAmount;
            long period = (int)Tier(p.islandPvpTierNumber.Value)["rewardPeriodDurationSeconds"] * 1000L;
            return new Dictionary<string, object>
            {
                { "availableToCollectAmount", p.islandRewardAmount }, { "numTrophies", Amount(p, "PvPTrophy") },
                { "fullAtTime", perPeriod <= 0 ? null : (object)(p.islandRewardSince + (missing + perPeriod - 1) / perPeriod * period) },
                { "currentTerritory", p.islandPvpTerritory }, { "currentIslandTierNumber", p.islandPvpTierNumber },
                { "currentIslandTierVersion", p.islandPvpTierVersion }, { "currentIslandShardID", p.islandPvpShardID },
            };
        }

        // PvpLeaderboardEntryInfo
        Dictionary<string, object> Entry(Player o)
        {
            return new Dictionary<string, object> { { "rank", o.islandPvpRank }, { "islandPvpTerritoryName", o.islandPvpTerritory }, { "playerInfo", PlayerInfo(o) } };
        }

        void PvpLog(Player island, string type, Player actor, Player subject)
        {
            State.PvpLog.Add(new PvpLogEntry
            {
                tier = island.islandPvpTierNumber.Value, shardID = island.islandPvpShardID.Value, timestamp = GameState.Now(),
                type = type, actorID = actor.id, subjectID = subject == null ? null : subject.id,
            });
        }
    }
}
