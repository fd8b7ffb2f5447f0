/*
 * One shipment store product: its cost options, purchased, enabled and visible flags, a loot
 * table, and an optional required PvP tier.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class ShipmentStoreProductInfo {
		public string productID { get; set; }
		public List<CostOptionInfo> costOptions { get; set; }
		public bool isAlreadyPurchased { get; set; }
		public bool itemEnabled { get; set; }
		public bool itemVisible { get; set; }
		public LootTableInfo lootTable { get; set; }
        public int? requiredPvpTierNumber { get; set; }
    }
}
