using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request for the server to craft an equipment and optionally equip it to a specified card.
	/// </summary>
	public class CraftEquipmentRequest {
		public string equipmentItemName { get; set; }
		/// <summary>
		/// Leave equipToCardDefID null to craft without equipping; equipToSlotIndex is nullable for
		/// the same case.
		/// </summary>
		public string equipToCardDefID { get; set; }
		public int? equipToSlotIndex { get; set; }
	}
}
