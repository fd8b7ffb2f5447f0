using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The award state and optionally error messages from <see cref="ClaimQuestRequest"/>
	/// </summary>
	public class ClaimQuestResponse : BaseResponse {
		/// <summary>
		/// Holds the quest state after the claim together with what was granted.
		/// </summary>
		public QuestProgressInfo claimedQuest { get; set; }
		public List<InventoryInfo> itemsAwarded { get; set; }
		public List<CardInfo> cardsAwarded { get; set; }
	}
}
