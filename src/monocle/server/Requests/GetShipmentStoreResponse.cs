using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A response containing a shipment unit. On the client side, the information is intended to be interpreted
	/// and cached on a per-unit basis (i.e., one unit per RSS feed in displayed view).
	/// </summary>
	public class GetShipmentStoreResponse : BaseResponse {
		/// <summary>
		/// Cache per unit, keyed by store.
		/// </summary>
		public ShipmentStoreInfo store { get; set; }
	}
}
