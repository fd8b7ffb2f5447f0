/*
 * Server reply to a shipment store refresh: the new store and the resulting inventory.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class RefreshShipmentStoreResponse : BaseResponse {
        public ShipmentStoreInfo newStore { get; set; }
        public List<InventoryInfo> resultInventory { get; set; }
    }
}
