/*
 * Returns the created guild and the inventory deltas for its creation cost. The constructor starts
 * the delta list empty.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class CreateGuildResponse : BaseResponse {
		public CreateGuildResponse() {
			creationCostInventoryDeltas = new List<InventoryInfo>();
		}

		public GuildInfo guild { get; set; }
		public List<InventoryInfo> creationCostInventoryDeltas { get; set; }
	}
}
