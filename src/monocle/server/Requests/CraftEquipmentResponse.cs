using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Response from <see cref="CraftEquipmentRequest"/>
	/// </summary>
	public class CraftEquipmentResponse : BaseResponse {
		/// <summary>
		/// Starts empty so a response with no deltas is still iterable.
		/// </summary>
		public CraftEquipmentResponse() {
			inventoryDeltas = new List<InventoryInfo>();
		}

		public List<InventoryInfo> inventoryDeltas { get; set; }
		//deltas to the inventoryItemDefID state.  Inventory items consumed in the crafting process will be provided as negative values;
		//if the crafting process fails, only negative delta values will be provided.

		public CardInfo modifiedCard { get; set; }
		//The card resource instance that was updated as a result of the crafting and/or equipment process.
		//If the crafting process fails, no modified card instance will be provided.
	}
}
