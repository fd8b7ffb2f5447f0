using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A request to purchase an item from a shipment store using a particular currency.
	/// </summary>
	public class PurchaseRequest {
		/// <summary>
		/// The <see cref="ShipmentStoreItemInfo.id"/> of the item to purchase.
		/// </summary>
		public string itemID { get; set; }

		/// <summary>
		/// The currency to use for the purchase.  Must be one of the <see cref="ShipmentStoreItemInfo.purchaseCosts"/>
		/// of the item to purchase.
		/// </summary>
		public string purchaseCurrency { get; set; }
	}
}
