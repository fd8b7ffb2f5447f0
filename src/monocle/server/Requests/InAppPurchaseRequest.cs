using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request for the server to handle batches of IAP transactions.
	/// </summary>
	public class InAppPurchaseRequest {
		/// <summary>
		/// Sent by name; the store type decides how receiptData is parsed.
		/// </summary>
		public enum IapStoreType {
			APPLE,
			GOOGLE_PLAY,
			MOCK,
		}

		public IapStoreType storeType { get; set; }
		public string receiptData { get; set; }
		//serialized json.  Value type depends on IapStoreType. For APPLE, this is expected to be deserialized as OriginalJSON in the AppleSUDS namespace.
		public string isoCurrencyCode { get; set; }
		public string localizedPrice { get; set; }
	}
}
