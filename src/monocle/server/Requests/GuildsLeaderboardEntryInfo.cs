/*
 * Ranks one guild by score and member count. The guild name setter stores the
 * LocalizationManager.Clean result, and the getter returns that stored value.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GuildsLeaderboardEntryInfo {
		private string cleanGuildName;

		public string guildID { get; set; }

		public string guildName {
			get { return cleanGuildName; }
			set { cleanGuildName = LocalizationManager.Clean(value); }
		}

		public long rank { get; set; }
		public long score { get; set; }

		public int memberCount { get; set; }
	}
}
