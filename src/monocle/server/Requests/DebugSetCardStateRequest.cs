using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request for the server to set the state of all existing character card instances for a player.
	/// This operation is not additive, all non-listed instances will be erased from the player's respective card slots.
	/// </summary>
	public class DebugSetCardStateRequest {
		/// <summary>
		/// Replaces the whole set: any card instance not listed here is erased.
		/// </summary>
		public List<CardInfo> cards { get; set; } //A collection of card instance state information to commit to the DB.
	}
}
