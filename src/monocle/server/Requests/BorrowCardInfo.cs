namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A card that can be borrowed for a mission. player is null for cards no player owns.
	/// </summary>
	public class BorrowCardInfo {
		public BorrowCardType borrowCardType { get; set; }
		public CardInfo card { get; set; }
		public PlayerInfo player { get; set; }
	}
}
