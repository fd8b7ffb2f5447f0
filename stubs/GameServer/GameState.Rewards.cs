// Stand-in for the game server: rewards given to a player (loot tables of the game definitions, inbox attachments)
// moved into the player's inventory and cards.
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class GameState
    {
        const string CardPrefix = "CARD:";

        public static string CardItem(string cardID)
        {
            return CardPrefix + cardID;
        }

        // Every entry of every set of a loot table ({"entries": [[{itemName, itemQuantity, weight}], ...]}), as the
        // client adds them when it shows a reward: no draw.
        public static List<InventoryItem> LootItems(JsonData lootTable)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            if (lootTable == null || !lootTable.IsObject || !lootTable.Keys.Contains("entries")) return items;
            foreach (JsonData set in lootTable["entries"])
                foreach (JsonData entry in set)
                    items.Add(new InventoryItem { itemName = (string)entry["itemName"], itemQuantity = (int)entry["itemQuantity"] });
            return items;
        }

        // Adds the items to the player's inventory; a card item the player lacks also adds the card. Returns the new
        // cards (a response's cardsAwarded); the items are its itemsAwarded.
        public static List<Card> Give(Player p, IEnumerable<InventoryItem> items)
        {
            List<Card> newCards = new List<Card>();
            foreach (InventoryItem item in items)
            {
                InventoryItem held = p.inventory.FirstOrDefault(i => i.itemName == item.itemName);
                if (held == null) p.inventory.Add(held = new InventoryItem { itemName = item.itemName });
                held.itemQuantity += item.itemQuantity;

                string cardID = item.itemName.StartsWith(CardPrefix) ? item.itemName.Substring(CardPrefix.Length) : null;
                if (cardID == null || p.cards.Any(c => c.cardID == cardID)) continue;
                Card card = new Card { cardID = cardID, evoLevel = 1, equipmentLevel = 1, skillLevels = new Dictionary<string, int>(), equipmentAtSlots = new List<bool>() };
                p.cards.Add(card);
                newCards.Add(card);
            }
            return newCards;
        }
    }
}
