/*
 * Holds guild search results in a list that the constructor starts empty, so it is never null
 * until reassigned.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class AdminGuildSearchResponse : BaseResponse {
		public List<GuildInfo> results { get; set; }

		public AdminGuildSearchResponse() {
			results = new List<GuildInfo>();
		}
	}
}
