namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The Adjust section of config.json. Adjust stays off when either field is empty;
	/// environment must name an AdjustEnvironment value.
	/// </summary>
	public class AdjustConfiguration {
		public string appToken { get; set; }
		public string environment { get; set; }
	}
}
