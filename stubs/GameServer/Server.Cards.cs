// Stand-in for the game server's card routes: training (cards/training), skill upgrades (cards/skills), the
// equipment level (cards/{id}/equipmentLevel), unlocking or evolving (store/unlocks) and crafting and equipping
// (store/equipment). Each cost is read from the card, equipment and skill rules in GameData/ as the client reads
// them, moved in the player's inventory, and answered as the deltas or the result inventory the client parses.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        Reply CardsRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            if (r.Method != "POST") return null;
            JsonData req = string.IsNullOrEmpty(r.Body) ? new JsonData() : JsonMapper.ToObject(r.Body);
            if (r.Path == "cards/training") return TrainCard(p, Str(req, "cardDefID"), req);
            if (r.Path == "cards/skills") return LevelSkill(p, Str(req, "cardDefID"), Str(req, "skillID"));
            if (seg.Length == 3 && seg[0] == "cards" && seg[2] == "equipmentLevel") return IncreaseEquipmentLevel(p, seg[1]);
            if (r.Path == "store/unlocks") return UnlockOrEvolve(p, Str(req, "cardDefID"));
            if (r.Path == "store/equipment") return CraftEquipment(p, req);
            return null;
        }

        // Refuses (returns the error) unless the player holds every cost; otherwise moves them and returns null.
        static Reply Pay(Player p, Dictionary<string, int> costs)
        {
            foreach (KeyValuePair<string, int> c in costs)
                if (Amount(p, c.Key) < c.Value)
                    return Error(400, c.Key.StartsWith("SHARDS:") ? "ERR_NOT_ENOUGH_SHARDS" : c.Key == "Gold" ? "ERR_NOT_ENOUGH_GOLD" : "ERR_NOT_ENOUGH_ITEMS",
                        "Not enough " + c.Key + ": " + Amount(p, c.Key) + " of " + c.Value);
            foreach (KeyValuePair<string, int> c in costs) GameState.Add(p, c.Key, -c.Value);
            return null;
        }

        // The deltas the client matched its local change against: every cost as a negative quantity.
        static List<object> Deltas(Dictionary<string, int> costs)
        {
            return costs.Where(c => c.Value != 0)
                .Select(c => (object)new Dictionary<string, object> { { "itemName", c.Key }, { "itemQuantity", -c.Value } }).ToList();
        }

        static Reply NoCard(string cardID)
        {
            return Error(400, "ERR_CARD_NOT_OWNED", "The player has no card " + cardID);
        }

        // TrainCardResponse: XP of each training item's tier (TRAINING:<tier>), capped at the XP of the player's
        // level (the card's max level); gold for the XP gained at the training rules' rate.
        Reply TrainCard(Player p, string cardID, JsonData req)
        {
            Card card = p.cards.FirstOrDefault(c => c.cardID == cardID);
            if (card == null) return NoCard(cardID);
            JsonData training = GameData("CardRules.json")["trainingRules"];
            JsonData xpPerLevel = training["xpPerCardLevel"], xpPerItem = training["xpPerTrainingItem"];

            Dictionary<string, int> costs = new Dictionary<string, int>();
            int xp = card.xp;
            if (req.Keys.Contains("trainingItemsToUse") && req["trainingItemsToUse"] != null)
                foreach (string item in req["trainingItemsToUse"].Keys)
                {
                    int tier = int.Parse(item.Substring("TRAINING:".Length)), quantity = (int)req["trainingItemsToUse"][item];
                    xp += (tier < xpPerItem.Count ? (int)xpPerItem[tier] : 0) * quantity;
                    costs[item] = quantity;
                }
            int xpAtMaxLevel = (int)xpPerLevel[p.level >= 1 && p.level <= xpPerLevel.Count ? p.level - 1 : xpPerLevel.Count - 1];
            xp = Math.Min(xp, xpAtMaxLevel);
            costs["Gold"] = (int)Math.Floor((xp - card.xp) * (double)training["goldCostPerXPTrained"]);

            Reply refused = Pay(p, costs);
            if (refused != null) return refused;
            // Quests counting levels gained and cards at a level (QuestTriggerType Cards_LevelUp, Cards_CollectAtLevel).
            Func<int, int> level = x => xpPerLevel.Cast<JsonData>().Count(t => x >= (int)t);
            int before = level(card.xp);
            card.xp = xp;
            Dictionary<string, object> response = new Dictionary<string, object> { { "trainedCard", card }, { "inventoryDeltas", Deltas(costs) } };
            if (level(xp) > before)
            {
                CountQuests(response, p, "Cards_LevelUp", level(xp) - before);
                CountQuests(response, p, "Cards_CollectAtLevel", 1, new Dictionary<string, string> { { "cardLevel", level(xp).ToString() } });
            }
            return Json(response);
        }

        // TrainCardResponse: the costs of the skill type's upgrade from the skill's level, then the level + 1.
        Reply LevelSkill(Player p, string cardID, string skillID)
        {
            Card card = p.cards.FirstOrDefault(c => c.cardID == cardID);
            if (card == null) return NoCard(cardID);
            JsonData skill = CardDefinition(cardID)["skillsList"].Cast<JsonData>().FirstOrDefault(s => Str(s, "skillId") == skillID);
            if (skill == null) return Error(400, "ERR_NO_SKILL", "Card " + cardID + " has no skill " + skillID);
            int level;
            if (!card.skillLevels.TryGetValue(skillID, out level)) level = 1;
            JsonData rules = GameData("CardRules.json")["skillRules"].Cast<JsonData>().First(s => Str(s, "skillType") == Str(skill, "skillType"));
            if (level - 1 >= rules["skillUpgrade"].Count) return Error(400, "ERR_MAX_SKILL_LEVEL", skillID + " is at its max level");

            Dictionary<string, int> costs = new Dictionary<string, int>();
            foreach (JsonData cost in rules["skillUpgrade"][level - 1]["upgradeCost"])
                costs[Str(cost, "currency")] = (costs.TryGetValue(Str(cost, "currency"), out int sum) ? sum : 0) + (int)cost["quantity"];
            Reply refused = Pay(p, costs);
            if (refused != null) return refused;
            card.skillLevels[skillID] = level + 1;
            return Json(new Dictionary<string, object> { { "trainedCard", card }, { "inventoryDeltas", Deltas(costs) } });
        }

        JsonData CardDefinition(string cardID)
        {
            return GameData("CardDefinitions.json")["cardDefinitions"].Cast<JsonData>().FirstOrDefault(c => Str(c, "cardDefinitionID") == cardID);
        }

        // The card's equipment progression's sets of equipment ids, one set per equipment level.
        JsonData EquipmentSets(string cardID)
        {
            JsonData rules = GameData("EquipmentRules.json");
            string id = Str(CardDefinition(cardID), "equipmentProgressionDefID") ?? Str(rules, "defaultProgressionDefID");
            return rules["progressionDefs"].Cast<JsonData>().First(d => Str(d, "id") == id)["setsPerLevel"];
        }

        // UnlockCardResponse: an owned card evolves for the shards and gold of its evolution level; another card
        // is unlocked at its first evolution level for the unlock shards and gold. resultInventory holds the
        // items moved, with their new quantities.
        Reply UnlockOrEvolve(Player p, string cardID)
        {
            JsonData definition = CardDefinition(cardID);
            if (definition == null) return Error(400, "ERR_NO_CARD", "No card definition " + cardID);
            JsonData evo = GameData("CardRules.json")["evoRules"];
            Card card = p.cards.FirstOrDefault(c => c.cardID == cardID);
            int index = (card == null ? (int)definition["firstEvoLevel"] : card.evoLevel) - 1;
            if (card != null && card.evoLevel >= (int)evo["maxEvoLevel"]) return Error(400, "ERR_MAX_EVO_LEVEL", cardID + " is at its max evolution");

            Dictionary<string, int> costs = new Dictionary<string, int>
            {
                { "SHARDS:" + cardID, (int)evo[card == null ? "shardCostsToUnlockPerFirstEvoLevel" : "shardCostsPerEvoLevel"][index] },
                { "Gold", card == null ? (int)evo["goldCostToUnlock"] : (int)evo["goldCostsPerEvoLevel"][index] },
            };
            Reply refused = Pay(p, costs);
            if (refused != null) return refused;
            List<InventoryItem> result = costs.Keys.Select(name => GameState.Add(p, name, 0)).ToList();
            bool unlocked = card == null;
            if (!unlocked) card.evoLevel++;
            else
            {
                card = new Card
                {
                    cardID = cardID, xp = 0, evoLevel = index + 1, equipmentLevel = 1,
                    skillLevels = definition["skillsList"].Cast<JsonData>().ToDictionary(s => Str(s, "skillId"), s => 1),
                    equipmentAtSlots = Enumerable.Repeat(false, EquipmentSets(cardID)[0].Count).ToList(),
                };
                p.cards.Add(card);
                result.Add(GameState.Add(p, "CARD:" + cardID, 1));
            }
            // Quests counting cards collected and cards at an evolution level (Cards_CollectOfType, Cards_CollectAtEvoLevel).
            Dictionary<string, object> response = new Dictionary<string, object> { { "unlockedCard", card }, { "resultInventory", result } };
            if (unlocked) CountQuests(response, p, "Cards_CollectOfType");
            return Json(CountQuests(response, p, "Cards_CollectAtEvoLevel", 1, new Dictionary<string, string> { { "cardEvoLevel", card.evoLevel.ToString() } }));
        }

        // CraftEquipmentResponse: the piece's shopping list paid (PlayerService.CraftSubEquipmentShoppingList: each
        // ingredient taken from stock while the player holds more than already counted, else crafted from its own
        // recipe; a piece without a recipe is a raw material), then the card's slot filled.
        Reply CraftEquipment(Player p, JsonData req)
        {
            string equipmentID = Str(req, "equipmentItemName"), cardID = Str(req, "equipToCardDefID");
            Dictionary<string, JsonData> defs = GameData("EquipmentRules.json")["equipmentDefs"].Cast<JsonData>().ToDictionary(d => Str(d, "id"));
            if (equipmentID == null || !defs.ContainsKey(equipmentID) || defs[equipmentID]["recipeCosts"].Count == 0)
                return Error(400, "ERR_NOT_CRAFTABLE", "No recipe for " + equipmentID);
            Card card = cardID == null ? null : p.cards.FirstOrDefault(c => c.cardID == cardID);
            int slot = req.Keys.Contains("equipToSlotIndex") && req["equipToSlotIndex"] != null ? (int)req["equipToSlotIndex"] : -1;
            if (cardID != null && (card == null || slot < 0 || slot >= card.equipmentAtSlots.Count || card.equipmentAtSlots[slot]))
                return Error(400, "ERR_INVALID_SLOT", "No free slot " + slot + " on card " + cardID);

            Dictionary<string, int> costs = new Dictionary<string, int>();
            Action<JsonData> recipe = null;
            Action<JsonData> shop = def =>
            {
                string name = "EQUIPMENT:" + Str(def, "id");
                int counted = costs.TryGetValue(name, out int n) ? n : 0;
                if (Amount(p, name) > counted || def["recipeCosts"].Count == 0) costs[name] = counted + 1;
                else recipe(def);
            };
            recipe = def =>
            {
                foreach (JsonData sub in def["recipeCosts"])
                {
                    string id = Str(sub, "equipmentId");
                    if (id == "Gold") costs["Gold"] = (costs.TryGetValue("Gold", out int g) ? g : 0) + (int)sub["quantity"];
                    else for (int i = 0; i < (int)sub["quantity"]; i++) shop(defs[id]);
                }
            };
            recipe(defs[equipmentID]);
            Reply refused = Pay(p, costs);
            if (refused != null) return refused;
            if (card != null) card.equipmentAtSlots[slot] = true;
            else GameState.Add(p, "EQUIPMENT:" + equipmentID, 1);
            // Quests counting pieces equipped and cards fully equipped (Equipment_Any, Equipment_Full).
            Dictionary<string, object> response = new Dictionary<string, object> { { "inventoryDeltas", Deltas(costs) }, { "modifiedCard", card } };
            if (card == null) return Json(response);
            CountQuests(response, p, "Equipment_Any");
            return Json(card.equipmentAtSlots.Contains(false) ? response : CountQuests(response, p, "Equipment_Full"));
        }

        // IncreaseEquipmentLevelResponse: a card with every slot filled, below its progression's last level, goes
        // to the next equipment level with its slots empty.
        Reply IncreaseEquipmentLevel(Player p, string cardID)
        {
            Card card = p.cards.FirstOrDefault(c => c.cardID == cardID);
            if (card == null) return NoCard(cardID);
            if (card.equipmentLevel >= EquipmentSets(cardID).Count) return Error(400, "ERR_MAX_EQUIPMENT_LEVEL", cardID + " is at its max equipment level");
            if (card.equipmentAtSlots.Contains(false)) return Error(400, "ERR_NOT_FULLY_EQUIPPED", cardID + " has an empty equipment slot");
            card.equipmentLevel++;
            for (int i = 0; i < card.equipmentAtSlots.Count; i++) card.equipmentAtSlots[i] = false;
            return Json(new Dictionary<string, object> { { "modifiedCard", card } });
        }
    }
}
