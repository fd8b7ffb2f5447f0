namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The kind of action attached to an inbox item. Unrecognized server names read as UNKNOWN
	/// (see the importer in InboxActionAttachmentInfo).
	/// </summary>
	public enum InboxActionAttachmentType {
		UNKNOWN,
		GUILD_INVITE,
	}
}
