using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Bound as SyncTimeSignal&lt;SyncTimeCommandParameters&gt;: each dispatch runs a
	/// SyncTimeCommand that takes one clock sample from the game server.
	/// </summary>
	public class SyncTimeSignal<T> : Signal<T>
	{
	}
}
