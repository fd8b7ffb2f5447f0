/*
 * Returns the updated Island PvP reward state along with the inventory items the claim awarded.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class ClaimIslandPvpRewardsResponse : BaseResponse {
		public IslandPvpRewardStateInfo newRewardsState { get; set; }
		public List<InventoryInfo> itemsAwarded { get; set; }
	}
}
