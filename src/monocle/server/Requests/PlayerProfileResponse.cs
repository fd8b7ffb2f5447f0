/*
 * Player profile statistics; the territory counts are nullable so they may be absent, and
 * battlesWon starts as an empty list.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class PlayerProfileResponse {
        public int? territoriesClaimed { get; set; }
        public int? territoriesDefended { get; set; }
		public List<string> battlesWon { get; set; }
		public int charactersOwned { get; set; }
        public long collectionRating { get; set; }

        public PlayerProfileResponse() {
            battlesWon = new List<string>();
        }
	}
}
