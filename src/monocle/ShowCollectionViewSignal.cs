/*
 * Generic signal; the collection view initializer binds it with NoParams as a cross-context
 * singleton.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle {
	public class ShowCollectionViewSignal<T> : Signal<T> {}
}
