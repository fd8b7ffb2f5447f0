using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A collection of properties that are included in all server responses.  See below for definitions.
	/// </summary>
	public abstract class BaseResponse {

		/// <summary>
		/// Both lists may be null when nothing changed; callers must check before iterating.
		/// </summary>
		public List<QuestProgressInfo> updatedQuests { set; get; } //any quests the server believes were updated as a result of this request
		public List<InventoryInfo> questInlineInventory { set; get; } //any seen / turned in quests may provide additional inline inventory rewards
	}
}
