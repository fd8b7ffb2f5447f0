/*
 * Ranks one guild member by score. The read-only cards property returns the member's pvpSquad, or
 * null when playerInfo is null.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GuildMemberLeaderboardEntryInfo {
		public long rank { get; set; }
		public long score { get; set; }

		public PlayerInfo playerInfo { get; set; }

		public List<CardInfo> cards {
			get { return playerInfo == null ? null : playerInfo.pvpSquad; }
		}

		public GuildMemberLeaderboardEntryInfo() {
		}
	}
}
