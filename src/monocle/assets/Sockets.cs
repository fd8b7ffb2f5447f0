namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// Where on a character an effect attaches. Default and Root are the character's own
	/// transform; other sockets are listed in the character's socket map.
	/// </summary>
	public enum Sockets {
		Default,
		Root
	}
}
