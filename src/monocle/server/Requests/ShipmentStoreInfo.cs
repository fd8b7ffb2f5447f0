/*
 * A shipment store snapshot: its id, version, optional next reset time and offered products.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class ShipmentStoreInfo {
        public string shipmentStoreID { get; set; }
        public DateTime? nextResetTimestamp { get; set; }
        public long storeVersion { get; set; }
        public List<ShipmentStoreProductInfo> products { get; set; } 
    }
}
