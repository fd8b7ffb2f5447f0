/*
 * Snapshots one inventory item's state by copying four fields from an InventoryInfo. A null info
 * makes the constructor throw NullReferenceException.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle {
	[Serializable]
	public class InventoryStateInfo {
		public string itemName;
		public int itemQuantity;
		public DateTime? lastRechargeTime;
		public int regeneratedSinceLastReset;

		public InventoryStateInfo(InventoryInfo info){
			itemName = info.itemName;
			itemQuantity = info.itemQuantity;
			lastRechargeTime = info.lastRechargeTime;
			regeneratedSinceLastReset = info.regeneratedSinceLastReset;
		}
	}
}
