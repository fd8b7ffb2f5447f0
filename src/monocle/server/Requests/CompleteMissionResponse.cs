using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Reply to a finished (or auto-completed) mission: the rewards, the cards unlocked, the
	/// resulting absolute inventory values and the mission's new state.
	/// </summary>
	public class CompleteMissionResponse : BaseResponse {
		public List<InventoryInfo> inventoryRewards { get; set; }
		public List<CardInfo> unlockedCards { get; set; }
		public List<InventoryInfo> resultInventory { get; set; }
		public MissionInfo missionInfo { get; set; }

		/// <summary>
		/// Empty lists by default so an absent field reads as nothing awarded.
		/// </summary>
		public CompleteMissionResponse() {
			inventoryRewards = new List<InventoryInfo>();
			unlockedCards = new List<CardInfo>();
			resultInventory = new List<InventoryInfo>();
		}
	}
}
