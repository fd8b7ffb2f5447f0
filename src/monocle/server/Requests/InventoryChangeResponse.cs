/*
 * Server reply giving the inventory after a change; the list starts empty, so it is non-null until
 * reassigned.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class InventoryChangeResponse : BaseResponse {
        public List<InventoryInfo> resultInventory { get; set; }

        public InventoryChangeResponse() {
            resultInventory = new List<InventoryInfo>();
        }
	}
}
