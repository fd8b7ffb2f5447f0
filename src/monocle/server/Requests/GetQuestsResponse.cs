using System;
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetQuestsResponse : BaseResponse {
		/// <summary>
		/// Check for null before iterating.
		/// </summary>
		public List<QuestProgressInfo> quests { get; set; } //may be null if no quests are assigned

		// This information is in a separate call in GetPlayerResponse.
		// I didn't want to use PlayerInfo, since PlayerInfo isn't a complete query return in
		// some cases, so I'd check-in against the more detailed GetPlayerResponse. Hard to codify that.
		public int dailyQuestPlayerLevel { get; set; }
		/// <summary>
		/// Null when the level has never reset.
		/// </summary>
		public DateTime? dailyQuestPlayerLevelLastReset { get; set; }
	}
}
