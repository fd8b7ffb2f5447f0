using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Represents a request to report the results of a finished PvP Battle.
	/// 
	/// Intended to be sent over via requests/&lt;playerID&gt;/battle/complete
	/// </summary>
	public class CompletePvpBattleRequest {
		public string opponentID { get; set; }
		/// <summary>
		/// Also used with seed and battleLog to describe the finished battle.
		/// </summary>
		public int stars { get; set; }
		public long seed { get; set; }
		public long battleTimeSeconds { get; set; }

		/// <summary>
		/// Ship Battle info, as returned from ShipBattleManager
		/// </summary>
		public jalvabex.prirovex.monocle.combat.CombatResultsLogInfo battleLog { get; set; }
		/// <summary>
		/// Flags a battle run under debugging so its result can be told apart.
		/// </summary>
		public bool debuggedBattle { get; set; }
	}
}
