/*
 * Counts of PvP battles won and defended; not a BaseResponse subclass.
 */
namespace jalvabex.prirovex.monocle.server.Requests {
	public class PvPWinDefendStatusResponse {
		public int battlesWon { get; set; }
		public int battlesDefended { get; set; }
	}
}
