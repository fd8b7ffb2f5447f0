namespace jalvabex.prirovex.monocle.server {
	/// <summary>
	/// Handler of TimeManager's tick, raised about once a second.
	/// </summary>
	public delegate void TimeTickEventHandler();
}
