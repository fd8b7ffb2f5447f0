/*
 * Bundles the guild, island PvP reward state and inbox responses into one reply, each kept as its
 * own response object.
 */
namespace jalvabex.prirovex.monocle.server.Requests {
    public class MainMenuResponse : BaseResponse {
        public GetGuildResponse getGuildResponse { get; set; }
        public GetIslandPvpRewardsStateResponse getIslandPvpRewardsStateResponse { get; set; }
        public GetInboxItemsResponse getInboxItemsResponse { get; set; }
    }
}
