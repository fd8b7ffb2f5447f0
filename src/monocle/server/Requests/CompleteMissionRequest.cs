using jalvabex.prirovex.monocle.combat;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Reports the result of a finished mission, sent to battles/end.
	/// </summary>
	public class CompleteMissionRequest {
		public string missionID { get; set; }
		public long seed { get; set; }
		public int stars { get; set; }
		public int lastWave { get; set; }
		public long battleTimeSeconds { get; set; }
		public CombatResultsLogInfo battleLog { get; set; }
		public bool debuggedBattle { get; set; }
	}
}
