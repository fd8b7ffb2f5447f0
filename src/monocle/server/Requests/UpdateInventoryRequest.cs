using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request for the server to process one or more inventory item adjustments.  Intended to generically
	/// handle one-off inventory changes, such as to award login bonuses when a map completes.  Currencies may not
	/// be adjusted with this endpoint as a security precaution, and will result in a BadRequestException being returned.
	/// </summary>
	public class UpdateInventoryRequest {
		/// <summary>
		/// Any currency entry fails the whole request, whatever its amount.
		/// </summary>
		public List<InventoryInfo> updates {
			get;
			set;
		} //If this collection continains "Soft", "Hard", "Steel", or "Alloy" any amount will cause the server to respond with a BadRequestException.

		/// <summary>
		/// Starts empty so updates can be added directly.
		/// </summary>
		public UpdateInventoryRequest() {
			updates = new List<InventoryInfo>();
		}
	}
}
