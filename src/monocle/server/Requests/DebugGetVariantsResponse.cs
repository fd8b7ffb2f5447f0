/*
 * Returns a list of variant names and, unlike the other responses, does not extend BaseResponse.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class DebugGetVariantsResponse {
		public List<string> variants { set; get; }
	}
}
