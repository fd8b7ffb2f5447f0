/*
 * Server reply to a purchase: awarded items and cards, the inventory afterwards, daily and
 * lifetime purchase counts keyed by string, and the last daily reset time.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class PurchaseResponse : BaseResponse {
		public List<InventoryInfo> itemsAwarded { get; set; }
        public List<CardInfo> cardsAwarded { get; set; }
        public List<InventoryInfo> resultInventory { get; set; }
		public Dictionary<string, int> dailyPurchaseCounts { get; set; }
		public DateTime? lastDailyPurchaseCountResetDate { get; set; }
        public Dictionary<string, int> lifetimePurchaseCounts { get; set; }
            
        /// <summary>
        /// The three lists start empty; both count maps stay null until assigned.
        /// </summary>
        public PurchaseResponse() {
            itemsAwarded = new List<InventoryInfo>();
            cardsAwarded = new List<CardInfo>();
            resultInventory = new List<InventoryInfo>();
        }
	}
}
