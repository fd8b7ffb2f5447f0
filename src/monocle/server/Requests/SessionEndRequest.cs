using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A request to record a player session end. This effectively informs the server that all in-game data has been
	/// committed to disk and it is safe to resume another session without fear of data lag.
	/// </summary>
	public class SessionEndRequest {
		/// <summary>
		/// Should send in seconds (Time.realtimeSinceStartup in-game)
		/// </summary>
		public long sessionDurationSeconds { get; set; }
		/// <summary>
		/// Leave null rather than zero to keep the player out of loading averages.
		/// </summary>
		public int? elapsedLoadingSeconds { get; set; } //seconds spent in application startup to SpawnMap finish.  Null excludes player from avg stats
		/// <summary>
		/// Send the screen ID name as text.
		/// </summary>
		public string currentScreen { get; set; } //types from ScreenManager.ScreenID
	}
}
