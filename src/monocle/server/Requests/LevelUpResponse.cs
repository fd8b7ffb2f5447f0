/*
 * Server reply to a level-up giving the new level and the awarded items and cards.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class LevelUpResponse : BaseResponse {
		public int newLevel { get; set; }

		public List<InventoryInfo> itemsAwarded { get; set; }
        public List<CardInfo> cardsAwarded { get; set; }
	}
}
