namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Where a borrowable card comes from. Borrow lists are sorted in this order.
	/// </summary>
	public enum BorrowCardType {
		FEATURED,
		GUILDMATE,
	}
}
