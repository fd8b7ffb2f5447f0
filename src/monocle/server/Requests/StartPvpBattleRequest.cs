using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Represents a request to start a PvP battle against a specified opponent.
	/// 
	/// Intended to be sent over via requests/&lt;playerID&gt;/battle/start
	/// </summary>
	public class StartPvpBattleRequest {
		public string opponentID { get; set; } //battle start request
		/// <summary>
		/// Optional; null or omitted leaves the squad choice to the server.
		/// </summary>
		public List<string> cards { get; set; } //battle start request, optional

		/// <summary>
		/// Rank fields are logged only and do not affect the battle.
		/// </summary>
		public long? playerRank { get; set; } //For logging purposes. This value is for informational purposes only.
		public long? opponentRank { get; set; } //For logging purposes. This value is for informational purposes only.
	}
}
