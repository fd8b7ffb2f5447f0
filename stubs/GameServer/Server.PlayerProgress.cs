// Stand-in for the game server: the player's level-up (POST players/levels, from GameData/PlayerRules.json) and
// daily rewards (POST players/dailyRewards, from GameData/DailyRewardsRules.json).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        Reply PlayerProgressRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            if (r.Method != "POST") return null;
            if (r.Path == "players/levels") return LevelUp(p);
            if (r.Path == "players/dailyRewards") return ClaimDailyReward(p);
            return null;
        }

        // The next level once the player's XP reaches its xpCostPerLevel (level n needs entry n-1, as the client
        // reads it), with the levelUpRewards of every level and of that one. LevelUpResponse.
        Reply LevelUp(Player p)
        {
            JsonData rules = GameData(GameDefFiles["PLAYER_RULES"]);
            if (p.level >= rules["xpCostPerLevel"].Count) return Error(400, "MAX_LEVEL_REACHED", "Level " + p.level + " is the last");
            int needed = (int)rules["xpCostPerLevel"][p.level];
            InventoryItem xp = p.inventory.FirstOrDefault(i => i.itemName == "XP");
            if (xp == null || xp.itemQuantity < needed) return Error(400, "NOT_ENOUGH_XP", "Level " + (p.level + 1) + " needs " + needed + " XP");

            p.level++;
            List<InventoryItem> items = new List<InventoryItem>();
            foreach (string key in rules["levelUpRewards"].Keys)
                if (key == "everyLevel" || key == p.level.ToString()) items.AddRange(LootItems(rules["levelUpRewards"][key]));
            Dictionary<string, object> response = new Dictionary<string, object>
            {
                { "newLevel", p.level }, { "itemsAwarded", items }, { "cardsAwarded", Give(p, items) },
            };
            return Json(CountQuests(response, p, "Player_ReachLevel", p.level));
        }

        // The reward of the day: the month's next one (the count starts again each month, UTC), once a day.
        // ClaimDailyRewardsResponse.
        Reply ClaimDailyReward(Player p)
        {
            DateTime now = DateTime.UtcNow;
            DateTime? last = p.lastDailyRewardClaimedDate == null ? (DateTime?)null : DateTimeOffset.FromUnixTimeMilliseconds(p.lastDailyRewardClaimedDate.Value).UtcDateTime;
            if (last != null && last.Value.Date == now.Date) return Error(400, "DAILY_REWARD_ALREADY_CLAIMED", "Today's reward is claimed");
            int claimed = last != null && last.Value.Year == now.Year && last.Value.Month == now.Month ? p.numDailyRewardsClaimed : 0;
            JsonData month = GameData(GameDefFiles["DAILY_REWARDS"])["rewardsByMonth"][now.Month - 1];
            if (claimed >= month.Count) return Error(400, "NO_DAILY_REWARD", "No reward left this month");

            List<InventoryItem> items = LootItems(month[claimed]);
            p.numDailyRewardsClaimed = claimed + 1;
            p.lastDailyRewardClaimedDate = GameState.Now();
            return Json(new Dictionary<string, object>
            {
                { "itemsAwarded", items }, { "cardsAwarded", Give(p, items) },
                { "newNumDailyRewardsClaimed", p.numDailyRewardsClaimed }, { "newLastDailyRewardClaimDate", p.lastDailyRewardClaimedDate },
            });
        }
    }
}
