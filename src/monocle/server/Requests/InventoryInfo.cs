/*
 * One inventory item's name and quantity, with an optional last recharge time and a count
 * regenerated since the last reset.
 */
using System;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class InventoryInfo {
		public string itemName { get; set; }
		public int itemQuantity { get; set; }
		public DateTime? lastRechargeTime { get; set; }
		public int regeneratedSinceLastReset { get; set; }
	}
}
