namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A HockeyApp app id and its secret, as listed in config.json. HockeyApp is not set up when
	/// id is empty.
	/// </summary>
	public class HockeyAppIDGroup {
		public string id { get; set; }
		public string secret { get; set; }
	}
}
