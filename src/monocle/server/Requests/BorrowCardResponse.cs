using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Reply to battles/borrow: the cards that can be borrowed for the mission.
	/// </summary>
	public class BorrowCardResponse : BaseResponse {
		public List<BorrowCardInfo> borrowables { get; set; }
		public bool canBuyGuildBorrowCountReset { get; set; }

		public BorrowCardResponse() {
			borrowables = new List<BorrowCardInfo>();
		}
	}
}
