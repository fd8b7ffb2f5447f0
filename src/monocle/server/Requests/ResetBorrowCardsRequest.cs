namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Buys a reset of the borrow count of one borrow type, paid in the named currency.
	/// </summary>
	public class ResetBorrowCardsRequest {
		public BorrowCardType borrowCardType { get; set; }
		public string costCurrencyName { get; set; }
	}
}
