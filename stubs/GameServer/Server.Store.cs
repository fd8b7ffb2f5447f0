// Stand-in for the game server's store: purchases with game currency (store/purchases), in-app purchases (iaps)
// and the shipment stores (store/shipments...), answered from the store catalog (GameData/StoreDefinitions.json,
// with the player's store variant applied) and the player's inventory and purchase counts. No random loot: each set
// of a loot table gives one entry, taken by turns (a store item's lifetime purchase count, a shipment store's version).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        Reply StoreRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            bool get = r.Method == "GET", post = r.Method == "POST";
            if (post && r.Path == "store/purchases") return BuyStoreItem(p, JsonMapper.ToObject(r.Body));
            if (post && r.Path == "iaps") return InAppPurchase(p, JsonMapper.ToObject(r.Body));
            if (seg.Length < 2 || seg[0] != "store" || seg[1] != "shipments") return null;

            JsonData shipmentStores = StoreCatalog()["shipmentStores"];
            if (get && seg.Length == 2)
            {
                Dictionary<string, object> stores = new Dictionary<string, object>();
                foreach (JsonData def in shipmentStores) stores[Str(def, "id")] = ShipmentStore(p, def);
                return Json(new Dictionary<string, object> { { "stores", stores } });
            }
            string storeID = Uri.UnescapeDataString(seg[2]);
            JsonData store = shipmentStores.Cast<JsonData>().FirstOrDefault(s => Str(s, "id") == storeID);
            if (store == null) return Error(404, "ERR_UNKNOWN_STORE", "No shipment store " + storeID);
            if (get && seg.Length == 3) return Json(new Dictionary<string, object> { { "store", ShipmentStore(p, store) } });
            if (post && seg.Length == 4 && seg[3] == "refreshes") return RefreshShipments(p, store, JsonMapper.ToObject(r.Body));
            if (post && seg.Length == 4 && seg[3] == "purchases") return BuyShipmentItem(p, store, JsonMapper.ToObject(r.Body));
            return null;
        }

        JsonData StoreCatalog()
        {
            return JsonMapper.ToObject(File.ReadAllText(Path.Combine(GameDataDir, "StoreDefinitions.json")));
        }

        // A store item as the player's store variant gives it: the variant pack's item overrides the fields it sets.
        static JsonData StoreItem(JsonData catalog, Player p, Func<JsonData, bool> match)
        {
            JsonData item = catalog["stores"].Cast<JsonData>().SelectMany(s => s["itemsList"].Cast<JsonData>()).FirstOrDefault(match);
            if (item == null || p.storeVariant == null) return item;
            foreach (JsonData pack in catalog["variantPacks"])
                if (Str(pack, "variantID") == p.storeVariant)
                    foreach (JsonData v in pack["itemsList"])
                        if (Str(v, "productID") == Str(item, "productID"))
                            foreach (string key in v.Keys) item[key] = v[key];
            return item;
        }

        static int StoreInt(JsonData d)
        {
            return d.IsInt ? (int)d : d.IsLong ? (int)(long)d : (int)(double)d;
        }

        static int StoreCount(Dictionary<string, int> counts, string key)
        {
            int n;
            return counts.TryGetValue(key, out n) ? n : 0;
        }

        // The price in the currency for the purchase after `count` today: the cost option scaled by the daily
        // multiplier for it (the last one beyond the list), as the client prices it; null when not a price.
        static int? StoreCost(JsonData item, string costsKey, string multipliersKey, string currency, int count)
        {
            if (!Has(item, costsKey)) return null;
            JsonData cost = item[costsKey].Cast<JsonData>().FirstOrDefault(c => Str(c, "currency") == currency);
            if (cost == null) return null;
            int quantity = StoreInt(cost["quantity"]);
            if (!Has(item, multipliersKey) || item[multipliersKey].Count == 0) return quantity;
            return quantity * StoreInt(item[multipliersKey][Math.Min(count, item[multipliersKey].Count - 1)]);
        }

        // The daily purchase counts start again after midnight (UTC).
        static void StoreDailyReset(Player p)
        {
            long midnight = new DateTimeOffset(DateTime.UtcNow.Date).ToUnixTimeMilliseconds();
            if (p.lastDailyPurchaseCountResetDate != null && p.lastDailyPurchaseCountResetDate.Value >= midnight) return;
            p.dailyPurchaseCounts.Clear();
            p.lastDailyPurchaseCountResetDate = GameState.Now();
        }

        // Takes the price from the inventory ("Gem" from GemEarned, then GemPaid) and returns the items paid with as
        // they are now (a response's resultInventory, before any award); null, and nothing taken, when too few.
        static List<InventoryItem> StorePay(Player p, string currency, int quantity)
        {
            string[] names = currency == "Gem" ? new[] { "GemEarned", "GemPaid" } : new[] { currency };
            List<InventoryItem> held = names.Select(n => GameState.Add(p, n, 0)).ToList();
            if (held.Sum(i => i.itemQuantity) < quantity) return null;
            foreach (InventoryItem i in held)
            {
                int take = Math.Min(i.itemQuantity, quantity);
                i.itemQuantity -= take;
                quantity -= take;
            }
            return held.Select(i => new InventoryItem { itemName = i.itemName, itemQuantity = i.itemQuantity, lastRechargeTime = i.lastRechargeTime }).ToList();
        }

        // One entry of each set of the loot table: the set's entry at `turn` (modulo its size); a reference to a
        // shared loot table gives that table's entries at the same turn.
        List<InventoryItem> StoreRoll(JsonData lootTable, int turn)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            foreach (JsonData set in lootTable["entries"])
            {
                if (set.Count == 0) continue;
                JsonData entry = set[turn % set.Count];
                string reference = Str(entry, "namedTableReference");
                if (!string.IsNullOrEmpty(reference))
                {
                    JsonData shared = JsonMapper.ToObject(File.ReadAllText(Path.Combine(GameDataDir, "SharedLootDefinitions.json")));
                    items.AddRange(StoreRoll(shared["tables"].Cast<JsonData>().First(t => Str(t, "name") == reference), turn));
                }
                else if (Str(entry, "itemName") != "None")
                {
                    items.Add(new InventoryItem { itemName = Str(entry, "itemName"), itemQuantity = StoreInt(entry["itemQuantity"]) });
                }
            }
            return items;
        }

        static Reply NotEnough(string currency, int quantity)
        {
            return Error(400, "ERR_INSUFFICIENT_CURRENCY", "Not enough " + currency + " for " + quantity);
        }

        // PurchaseResponse
        // The price paid counts for the quests of spending its currency.
        Reply Purchased(Player p, List<InventoryItem> awarded, List<Card> cards, List<InventoryItem> paid, string currency, int price)
        {
            return Json(CountQuests(new Dictionary<string, object>
            {
                { "itemsAwarded", awarded }, { "cardsAwarded", cards }, { "resultInventory", paid },
                { "dailyPurchaseCounts", p.dailyPurchaseCounts }, { "lastDailyPurchaseCountResetDate", p.lastDailyPurchaseCountResetDate },
                { "lifetimePurchaseCounts", p.lifetimePurchaseCounts },
            }, p, "Inv_SpendCurrency", price, QuestCurrency(currency)));
        }

        // The trigger parameters of the quests of spending or earning a currency (QuestDefinitionService reads currencyName).
        static Dictionary<string, string> QuestCurrency(string currency)
        {
            return new Dictionary<string, string> { { "currencyName", currency } };
        }

        // PurchaseRequest {itemID, purchaseCurrency}: the price paid, the item's loot given, today's and the
        // lifetime purchase counts of the item raised.
        Reply BuyStoreItem(Player p, JsonData req)
        {
            JsonData catalog = StoreCatalog();
            string productID = Str(req, "itemID"), currency = Str(req, "purchaseCurrency");
            JsonData item = StoreItem(catalog, p, i => Str(i, "productID") == productID);
            if (item == null) return Error(404, "ERR_UNKNOWN_STORE_ITEM", "No store item " + productID);
            StoreDailyReset(p);
            string key = "storeItem:" + productID;
            int? price = StoreCost(item, "costOptions", "costDailyMultiplierPerPurchase", currency, StoreCount(p.dailyPurchaseCounts, key));
            if (price == null) return Error(400, "ERR_INVALID_CURRENCY", productID + " is not sold for " + currency);
            List<InventoryItem> paid = StorePay(p, currency, price.Value);
            if (paid == null) return NotEnough(currency, price.Value);

            List<InventoryItem> awarded = StoreRoll(item["lootTable"], StoreCount(p.lifetimePurchaseCounts, key));
            List<Card> cards = Give(p, awarded);
            p.dailyPurchaseCounts[key] = StoreCount(p.dailyPurchaseCounts, key) + 1;
            p.lifetimePurchaseCounts[key] = StoreCount(p.lifetimePurchaseCounts, key) + 1;
            return Purchased(p, awarded, cards, paid, currency, price.Value);
        }

        // InAppPurchaseRequest: receiptData is the store's payload, {"json": purchase data, "signature"}; the purchase
        // data names the product (productId, the product's id or its id in a native store) and the transaction
        // (orderId). The item's loot is given and its lifetime purchase count raised.
        Reply InAppPurchase(Player p, JsonData req)
        {
            JsonData purchase = JsonMapper.ToObject(Str(JsonMapper.ToObject(Str(req, "receiptData")), "json"));
            string productID = Str(purchase, "productId"), orderID = Str(purchase, "orderId");
            JsonData item = StoreItem(StoreCatalog(), p, i => Has(i, "nativeStoreProducts") && i["nativeStoreProducts"].Count > 0 &&
                (Str(i, "productID") == productID || i["nativeStoreProducts"].Cast<JsonData>().Any(n => Str(n, "id") == productID)));
            if (item == null) return Error(400, "ERR_INVALID_RECEIPT", "No product " + productID + " is sold for cash");

            string key = "storeItem:" + Str(item, "productID");
            List<InventoryItem> granted = StoreRoll(item["lootTable"], StoreCount(p.lifetimePurchaseCounts, key));
            List<Card> cards = Give(p, granted);
            p.lifetimePurchaseCounts[key] = StoreCount(p.lifetimePurchaseCounts, key) + 1;
            return Json(new Dictionary<string, object>
            {
                { "processedTransactionIds", new List<string> { orderID } }, { "inventoryItemsGranted", granted }, { "cardsAwarded", cards },
                { "dailyPurchaseCounts", p.dailyPurchaseCounts }, { "lastDailyPurchaseCountResetDate", p.lastDailyPurchaseCountResetDate },
                { "lifetimePurchaseCounts", p.lifetimePurchaseCounts },
            });
        }

        // The player's state of a shipment store; its goods change by themselves at midnight (UTC).
        static ShipmentStoreState ShipmentState(Player p, string storeID)
        {
            ShipmentStoreState s;
            if (!p.shipmentStores.TryGetValue(storeID, out s)) p.shipmentStores[storeID] = s = new ShipmentStoreState();
            if (GameState.Now() < s.nextResetTimestamp) return s;
            s.version++;
            s.purchased.Clear();
            s.nextResetTimestamp = new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1)).ToUnixTimeMilliseconds();
            return s;
        }

        // The goods of each item (slot) of a shipment store: one entry of its loot table, by the store's version.
        static JsonData ShipmentGoods(JsonData item, long version)
        {
            JsonData set = item["lootTable"]["entries"][0];
            return set[(int)((version - 1) % set.Count)];
        }

        // ShipmentStoreInfo
        static Dictionary<string, object> ShipmentStore(Player p, JsonData def)
        {
            ShipmentStoreState s = ShipmentState(p, Str(def, "id"));
            List<object> products = new List<object>();
            foreach (JsonData item in def["itemsList"])
            {
                JsonData goods = ShipmentGoods(item, s.version);
                products.Add(new Dictionary<string, object>
                {
                    { "productID", Str(item, "productID") }, { "costOptions", item["costOptions"].Cast<JsonData>().Select(c => new Dictionary<string, object>
                        { { "currency", Str(c, "currency") }, { "quantity", StoreInt(c["quantity"]) } }).ToList() },
                    { "isAlreadyPurchased", s.purchased.Contains(Str(item, "productID")) },
                    { "itemEnabled", !Has(item, "itemEnabled") || (bool)item["itemEnabled"] },
                    { "itemVisible", !Has(item, "itemVisible") || (bool)item["itemVisible"] },
                    { "lootTable", new Dictionary<string, object> { { "entries", new List<object> { new List<object> { new Dictionary<string, object>
                        { { "itemName", Str(goods, "itemName") }, { "itemQuantity", StoreInt(goods["itemQuantity"]) }, { "weight", 1 } } } } } } },
                    { "requiredPvpTierNumber", Has(item, "requiredPvpTierNumber") ? (object)StoreInt(item["requiredPvpTierNumber"]) : null },
                });
            }
            return new Dictionary<string, object>
            {
                { "shipmentStoreID", Str(def, "id") }, { "nextResetTimestamp", s.nextResetTimestamp }, { "storeVersion", s.version },
                { "products", products },
            };
        }

        // RefreshShipmentStoreRequest {purchaseCurrency, storeVersion}: the refresh cost paid (scaled by today's
        // refreshes of the store; it counts for the quests of spending its currency), new goods (the next version),
        // today's refresh count raised.
        Reply RefreshShipments(Player p, JsonData def, JsonData req)
        {
            string currency = Str(req, "purchaseCurrency"), key = "shipments:" + Str(def, "id");
            StoreDailyReset(p);
            int? price = StoreCost(def, "refreshCost", "refreshCostDailyMultiplierPerPurchase", currency, StoreCount(p.dailyPurchaseCounts, key));
            if (price == null) return Error(400, "ERR_INVALID_CURRENCY", Str(def, "id") + " is not refreshed for " + currency);
            List<InventoryItem> paid = StorePay(p, currency, price.Value);
            if (paid == null) return NotEnough(currency, price.Value);

            ShipmentStoreState s = ShipmentState(p, Str(def, "id"));
            s.version++;
            s.purchased.Clear();
            p.dailyPurchaseCounts[key] = StoreCount(p.dailyPurchaseCounts, key) + 1;
            return Json(CountQuests(new Dictionary<string, object> { { "newStore", ShipmentStore(p, def) }, { "resultInventory", paid } },
                p, "Inv_SpendCurrency", price.Value, QuestCurrency(currency)));
        }

        // PurchaseRequest {itemID, purchaseCurrency} on a shipment store: the price paid, the item's goods given, the
        // item marked bought until the goods change.
        Reply BuyShipmentItem(Player p, JsonData def, JsonData req)
        {
            string productID = Str(req, "itemID"), currency = Str(req, "purchaseCurrency");
            ShipmentStoreState s = ShipmentState(p, Str(def, "id"));
            JsonData item = def["itemsList"].Cast<JsonData>().FirstOrDefault(i => Str(i, "productID") == productID);
            if (item == null) return Error(404, "ERR_UNKNOWN_STORE_ITEM", "No item " + productID + " in " + Str(def, "id"));
            if (s.purchased.Contains(productID)) return Error(400, "ERR_ALREADY_PURCHASED", productID + " was bought already");
            int? price = StoreCost(item, "costOptions", "costDailyMultiplierPerPurchase", currency, 0);
            if (price == null) return Error(400, "ERR_INVALID_CURRENCY", productID + " is not sold for " + currency);
            List<InventoryItem> paid = StorePay(p, currency, price.Value);
            if (paid == null) return NotEnough(currency, price.Value);

            JsonData goods = ShipmentGoods(item, s.version);
            List<InventoryItem> awarded = new List<InventoryItem> { new InventoryItem { itemName = Str(goods, "itemName"), itemQuantity = StoreInt(goods["itemQuantity"]) } };
            List<Card> cards = Give(p, awarded);
            s.purchased.Add(productID);
            return Purchased(p, awarded, cards, paid, currency, price.Value);
        }
    }
}
