/*
 * Returns the player's current Island PvP reward state.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetIslandPvpRewardsStateResponse : BaseResponse {
		public IslandPvpRewardStateInfo rewardState { get; set; }
	}
}
