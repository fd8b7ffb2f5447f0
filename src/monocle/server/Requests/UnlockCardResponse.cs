/*
 * Server reply to unlocking a card: the unlocked card and resulting inventory.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class UnlockCardResponse : BaseResponse {
        public CardInfo unlockedCard { get; set; }
        public List<InventoryInfo> resultInventory { get; set; }
    }
}
