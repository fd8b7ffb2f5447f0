namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The kind of event in the PvP activity log. Unrecognized server names read as UNKNOWN
	/// (see the importer in GetPvpActivityLogResponse).
	/// </summary>
	public enum PvpActivityLogEntryType {
		UNKNOWN,
		JOINED,
		DEFEATED_OPPONENT,
		REPELLED_ATTACK,
		PROMOTION,
	}
}
