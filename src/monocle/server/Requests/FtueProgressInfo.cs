using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class FtueProgressInfo {
		/// <summary>
		/// The phase and last completed step let the client resume the tutorial.
		/// </summary>
		public string phaseID { get; set; } //the ftue phase name
		public string version { get; set; } //the server version of this ftue phase
		public string variant { get; set; } //ftue variant assigned to this player in this phase.  May be null if no variants exist
		public string lastCompletedStep { get; set; } //the last known step that was completed for this ftue phase
	}
}
