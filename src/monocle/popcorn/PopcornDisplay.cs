namespace jalvabex.prirovex.monocle.popcorn {
	/// <summary>
	/// The style of a popcorn text over a character; PopcornTextConfig maps each to a colour and
	/// size.
	/// </summary>
	public enum PopcornDisplay {
		None,
		Damaging,
		Healing
	}
}
