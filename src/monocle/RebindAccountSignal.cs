using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Bound as RebindAccountSignal&lt;RebindAccountParams&gt;: resolves a bind conflict by moving
	/// the outside account from one player to the other.
	/// </summary>
	public class RebindAccountSignal<T> : Signal<T> {}
}
