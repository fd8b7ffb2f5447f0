namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The battle the server has recorded as started and not yet ended. pvpOpponent is set for a
	/// PvP battle (the start request the server kept); otherwise missionID names the mission.
	/// </summary>
	public class BattleInfo {
		public string missionID { get; set; }
		public long seed { get; set; }
		public StartPvpBattleRequest pvpOpponent { get; set; }
	}
}
