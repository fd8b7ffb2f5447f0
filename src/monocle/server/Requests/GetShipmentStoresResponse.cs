using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.protocol;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetShipmentStoresResponse : BaseResponse {
		/// <summary>
		/// Keyed by store ID.
		/// </summary>
		public Dictionary<string, ShipmentStoreInfo> stores { get; set; }
	}
}
