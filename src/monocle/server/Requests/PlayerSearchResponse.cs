/*
 * Server reply listing matched players; the constructor leaves results null until set.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class PlayerSearchResponse : BaseResponse {
		public List<PlayerInfo> results { get; set; }

        public PlayerSearchResponse() {
        }
    }
}
