// Stand-in for the game server: rewards given to a player (loot tables of the game definitions, inbox attachments)
// moved into the player's inventory, and the cards they give.
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        const string CardPrefix = "CARD:";

        // Every entry of every set of a loot table ({"entries": [[{itemName, itemQuantity, weight}], ...]}), as the
        // client adds them when it shows a reward: no draw.
        static List<InventoryItem> LootItems(JsonData lootTable)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            if (lootTable == null || !lootTable.IsObject || !lootTable.Keys.Contains("entries")) return items;
            foreach (JsonData set in lootTable["entries"])
                foreach (JsonData entry in set)
                    items.Add(new InventoryItem { itemName = (string)entry["itemName"], itemQuantity = (int)entry["itemQuantity"] });
            return items;
        }

        // Adds the items to the player's inventory; a card item of a card the player lacks also adds the card. Returns
        // the new cards (a response's cardsAwarded); the items are its itemsAwarded, named as credited.
        List<Card> Give(Player p, IEnumerable<InventoryItem> items)
        {
            List<Card> newCards = new List<Card>();
            foreach (InventoryItem item in items)
            {
                item.itemName = Credited(item.itemName);
                GameState.Add(p, item.itemName, item.itemQuantity);
                string cardID = item.itemName.StartsWith(CardPrefix) ? item.itemName.Substring(CardPrefix.Length) : null;
                Card card = cardID == null || p.cards.Any(c => c.cardID == cardID) ? null : NewCard(cardID);
                if (card == null) continue;
                p.cards.Add(card);
                newCards.Add(card);
            }
            return newCards;
        }

        // The item a reward credits and names: gems given are earned ones.
        static string Credited(string itemName) => itemName == "Gem" ? "GemEarned" : itemName;

        // A card as the player first gets it, from its definition (CardDefinitions.json): first evo level, every skill
        // at level 1, no equipment; null when no card is defined so.
        Card NewCard(string cardID)
        {
            JsonData def = null;
            foreach (JsonData d in GameData("CardDefinitions.json")["cardDefinitions"])
                if ((string)d["cardDefinitionID"] == cardID) def = d;
            if (def == null) return null;
            Card card = new Card
            {
                cardID = cardID, xp = 0, evoLevel = (int)def["firstEvoLevel"], equipmentLevel = 1,
                skillLevels = new Dictionary<string, int>(), equipmentAtSlots = Enumerable.Repeat(false, 6).ToList(),
            };
            if (def.Keys.Contains("skillsList"))
                foreach (JsonData skill in def["skillsList"]) card.skillLevels[(string)skill["skillId"]] = 1;
            return card;
        }
    }
}
