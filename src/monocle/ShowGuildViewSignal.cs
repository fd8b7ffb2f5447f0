/*
 * Signal bound as a cross-context singleton and dispatched with NoParams.
 */
namespace jalvabex.prirovex.monocle
{
	using strange.extensions.signal.impl;

	public class ShowGuildViewSignal<T> : Signal<T> {}
}
