using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request to manually update a shipment after the player has acknowledged they are ready to purchase
	/// a unit.
	/// </summary>
	public class RefreshShipmentStoreRequest {
		/// <summary>
		/// The currency cost to ship the acknowledge the player's readyness for the next shipment.  May be "FREE" in
		/// appropriate gameplay circumstances.
		/// </summary>
		public string purchaseCurrency { get; set; }

		/// <summary>
		/// The client's current version number for this shipment store.  May be used by the server to validate that
		/// the player is unlocking the next known shipment unit.
		/// </summary>
		public long storeVersion { get; set; }
	}
}
