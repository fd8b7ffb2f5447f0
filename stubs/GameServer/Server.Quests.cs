// Stand-in for the game server: the player's quests (GET quests, POST quests/{id}/claim) and the quest progress
// that the routes count (CountQuests), sent back in a response's updatedQuests (BaseResponse), from the quest
// catalog (GameData/QuestDefinitions.json).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        // Triggers whose amount is the level or count reached, not an action to add.
        static readonly string[] ReachTriggers = { "Player_ReachLevel", "Guild_NumMembers" };

        Reply QuestsRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            if (r.Method == "GET" && r.Path == "quests")
                return Json(new Dictionary<string, object>
                {
                    { "quests", QuestDefinitions().Select(d => Progress(p, d)).ToList() },
                    { "dailyQuestPlayerLevel", p.dailyQuestPlayerLevel }, { "dailyQuestPlayerLevelLastReset", p.dailyQuestPlayerLevelLastReset },
                });
            if (r.Method != "POST" || seg.Length != 3 || seg[0] != "quests" || seg[2] != "claim") return null;

            JsonData def = QuestDefinitions().FirstOrDefault(d => (string)d["id"] == seg[1]);
            if (def == null) return Error(404, "QUEST_NOT_FOUND", "No quest " + seg[1]);
            QuestProgress q = Progress(p, def);
            if (!q.isCompleted) return Error(400, "QUEST_NOT_COMPLETED", "Quest " + q.questID + " is not completed");
            if (q.isClaimed) return Error(400, "QUEST_ALREADY_CLAIMED", "Quest " + q.questID + " is already claimed");

            q.isClaimed = true;
            q.lastUpdatedDate = GameState.Now();
            List<InventoryItem> items = LootItems(def.Keys.Contains("rewards") ? def["rewards"] : null);
            Dictionary<string, object> response = new Dictionary<string, object> { { "claimedQuest", q }, { "updatedQuests", new List<QuestProgress> { q } } };
            // The currencies given count for the quests of earning them (a task's guild points for the guild task reward).
            foreach (InventoryItem item in items) CountQuests(response, p, "Inv_EarnCurrency", item.itemQuantity, QuestCurrency(item.itemName));
            response["itemsAwarded"] = items;
            response["cardsAwarded"] = Give(p, items);
            return Json(response);
        }

        List<JsonData> QuestDefinitions()
        {
            JsonData quests = GameData(GameDefFiles["QUEST_CATALOG"])["quests"];
            return Enumerable.Range(0, quests.Count).Select(i => quests[i]).ToList();
        }

        // The player's progress on the quest, made when the player has none; a recurring quest starts again (not
        // completed, not claimed) once its period (resetsEveryHours, from midnight UTC) has passed.
        static QuestProgress Progress(Player p, JsonData def)
        {
            string id = (string)def["id"];
            QuestProgress q = p.quests.FirstOrDefault(x => x.questID == id);
            if (q == null) p.quests.Add(q = new QuestProgress { questID = id });
            long period = def.Keys.Contains("resetsEveryHours") ? (int)def["resetsEveryHours"] * 3600000L : 0;
            if (period > 0 && q.lastUpdatedDate != null && q.lastUpdatedDate.Value / period < GameState.Now() / period)
            {
                q.progress = 0;
                q.isCompleted = q.isClaimed = false;
            }
            return q;
        }

        /// <summary>
        /// Counts an action of the trigger type (a QuestTriggerType name, e.g. "Campaign_WinMission") for the quests
        /// that count it: those whose trigger parameters all equal the ones given (e.g. missionID) and that the player
        /// may do (availabilityRequirements PlayerHasLevel). The amount is added to their progress, or for
        /// Player_ReachLevel and Guild_NumMembers is the level or count reached. Returns the quests changed.
        /// </summary>
        public List<QuestProgress> CountQuestAction(Player p, string trigger, int amount = 1, Dictionary<string, string> parameters = null)
        {
            List<QuestProgress> changed = new List<QuestProgress>();
            foreach (JsonData def in QuestDefinitions())
            {
                JsonData t = def.Keys.Contains("trigger") ? def["trigger"] : null;
                if (t == null || (string)t["type"] != trigger || !Matches(t, parameters) || !Available(p, def)) continue;
                QuestProgress q = Progress(p, def);
                if (q.isCompleted) continue;
                q.progress = ReachTriggers.Contains(trigger) ? Math.Max(q.progress, amount) : q.progress + amount;
                q.isCompleted = q.progress >= (int)def["completedAt"];
                q.lastUpdatedDate = GameState.Now();
                changed.Add(q);
            }
            return changed;
        }

        /// <summary>
        /// Counts the action (as CountQuestAction) and adds the quests it changed to the response's updatedQuests,
        /// which the client applies to its quests (PlayerService.OnQuestsUpdatesAvailable). A route calls it on the
        /// response it answers, once per action: e.g.
        /// <c>return Json(CountQuests(response, p, "Campaign_WinMission", 1, new Dictionary&lt;string, string&gt; { { "missionID", id } }));</c>
        /// </summary>
        Dictionary<string, object> CountQuests(Dictionary<string, object> response, Player p, string trigger, int amount = 1, Dictionary<string, string> parameters = null)
        {
            object listed;
            List<QuestProgress> updated = response.TryGetValue("updatedQuests", out listed) ? (List<QuestProgress>)listed : new List<QuestProgress>();
            updated.AddRange(CountQuestAction(p, trigger, amount, parameters).Except(updated));
            response["updatedQuests"] = updated;
            return response;
        }

        static bool Matches(JsonData trigger, Dictionary<string, string> parameters)
        {
            if (!trigger.Keys.Contains("parameters")) return true;
            string given;
            return trigger["parameters"].Keys.All(k => parameters != null && parameters.TryGetValue(k, out given) && given == trigger["parameters"][k].ToString());
        }

        static bool Available(Player p, JsonData def)
        {
            if (!def.Keys.Contains("availabilityRequirements")) return true;
            foreach (JsonData req in def["availabilityRequirements"])
                if ((string)req["type"] == "PlayerHasLevel" && p.level < (int)req["parameters"]["minLevel"]) return false;
            return true;
        }
    }
}
