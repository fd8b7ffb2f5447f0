/*
 * Names a player, an external provider and the ID value to unlink from that player.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class AdminUnlinkRequest {
        public string playerID { get; set; }
        public string externalProvider { get; set; }
        public string idValue { get; set; }
    }
}
