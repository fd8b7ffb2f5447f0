/*
 * Returns shipment stores keyed by string, null until set.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetShipmentStoresResponse : BaseResponse {
		public Dictionary<string, ShipmentStoreInfo> stores { get; set; }
	}
}
