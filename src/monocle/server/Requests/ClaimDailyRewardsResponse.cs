using System;
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Encapsulates information the client needs to update about the player's daily login rewards.
	/// </summary>
	public class ClaimDailyRewardsResponse : BaseResponse {
		/// <summary>
		/// The awarded inventory items.  May be empty if the player has not earned any inventory items.
		/// </summary>
		public List<InventoryInfo> itemsAwarded { get; set; }

		/// <summary>
		/// The awarded cards.  May be empty if the player has not earned any cards.
		/// </summary>
		public List<CardInfo> cardsAwarded { get; set; }

		/// <summary>
		/// Number of daily rewards claimed in the current calendar cycle. When this reaches the total number of
		/// possible days, the player will have the true last reward from the cycle available to them indefinitely.
		/// </summary>
		public int newNumDailyRewardsClaimed { get; set; }

		/// <summary>
		/// This field is informational only, indicating when this reward was granted by the server.
		/// </summary>
		public DateTime newLastDailyRewardClaimDate { get; set; }
	}
}
