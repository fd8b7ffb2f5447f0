using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request for the server to equip an equipment item owned by the player to the specified character card.
	/// </summary>
	public class EquipEquipmentRequest {
		/// <summary>
		/// Only the slot index is sent; the card and item come from elsewhere in the request.
		/// </summary>
		public int slotIndex { get; set; }
	}
}
