using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Bound as BindAccountSignal&lt;BindAccountParams&gt;: binds an outside account (Facebook,
	/// Google Play) to the signed-in player.
	/// </summary>
	public class BindAccountSignal<T> : Signal<T> {}
}
