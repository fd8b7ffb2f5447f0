/*
 * Returns the card changed by equipping and the resulting inventory deltas. The empty constructor
 * leaves both null until they are set.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Response from <see cref="EquipEquipmentRequest"/>
	/// </summary>
	public class EquipEquipmentResponse : BaseResponse {
		public EquipEquipmentResponse() {
		}

		public CardInfo modifiedCard { get; set; }
		public List<InventoryInfo> inventoryDeltas { get; set; }
	}
}
