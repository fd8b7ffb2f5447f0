namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Who may join a guild. Names match the server's strings (see the importer in GuildInfo).
	/// </summary>
	public enum GuildAccessType {
		OPEN,
		BY_REQUEST,
		INVITE_ONLY,
	}
}
