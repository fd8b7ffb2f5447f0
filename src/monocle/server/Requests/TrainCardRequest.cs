using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request for the server to modify the experience points of a given card with the specified item.
	/// </summary>
	public class TrainCardRequest {
		/// <summary>
		/// trainingItemsToUse maps an item name to a count to consume, for example {"xpSmall": 3}.
		/// </summary>
		public string cardDefID { get; set; }
		public Dictionary<string, int> trainingItemsToUse { get; set; }
	}
}
