using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A single cost option: the currency to pay with and the quantity required.
	/// </summary>
	public class CostOptionInfo {
		public enum CostType {
			Gem
		}

		/// <summary>
		/// Currency name with the amount required, for example currency "Hard", quantity 50.
		/// </summary>
		public string currency { get; set; }
		public int quantity { get; set; }
	}
}
