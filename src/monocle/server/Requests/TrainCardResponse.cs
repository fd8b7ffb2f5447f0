/*
 * Server reply to training a card: the trained card and inventory deltas.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class TrainCardResponse : BaseResponse {
        public CardInfo trainedCard { get; set; }
        public List<InventoryInfo> inventoryDeltas { get; set; }
    }
}
