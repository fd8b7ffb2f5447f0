using System;
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client response for the server to handle batches of IAP transactions.
	/// </summary>
	public class InAppPurchaseResponse : BaseResponse {
		/// <summary>
		/// All three lists start empty; the purchase count dictionaries may be null.
		/// </summary>
		public InAppPurchaseResponse() {
			processedTransactionIds = new List<string>();
			cardsAwarded = new List<CardInfo>();
			inventoryItemsGranted = new List<InventoryInfo>();
		}

		/// <summary>
		/// Lists the transaction IDs the server accepted from the batch.
		/// </summary>
		public List<string> processedTransactionIds { get; set; }
		public List<InventoryInfo> inventoryItemsGranted { get; set; } //no upgrades
		public List<CardInfo> cardsAwarded { get; set; } //no upgrades
		/// <summary>
		/// These counts replace the matching values in GetPlayerResponse.
		/// </summary>
		public Dictionary<string, int> dailyPurchaseCounts { get; set; }
		public DateTime? lastDailyPurchaseCountResetDate { get; set; }
		public Dictionary<string, int> lifetimePurchaseCounts { get; set; }
	}
}
