using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request for the server to unlock a card, i.e., to instantiate a <see cref="CardInfo"/> from a
	/// <see cref="CharacterCardDef"/>. Costs will be applied if the card is not already unlocked.
	/// </summary>
	public class UnlockCardRequest {
		/// <summary>
		/// Unlocking an already unlocked card applies no cost.
		/// </summary>
		public string cardDefID { get; set; }
	}
}
