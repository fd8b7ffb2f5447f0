using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Request to start a campaign mission with the chosen squad, sent to battles/start.
	/// The borrowed* fields are null when no card is borrowed.
	/// </summary>
	public class StartMissionRequest {
		public string missionID { get; set; }
		public List<string> cards { get; set; }
		public BorrowCardType? borrowedCardType { get; set; }
		public string borrowedCardID { get; set; }
		public string borrowedCardPlayerID { get; set; }
	}
}
