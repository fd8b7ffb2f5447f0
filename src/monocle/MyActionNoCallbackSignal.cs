/*
 * Generic StrangeIoC signal that passes one value of type C to its listeners.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle {
	public class MyActionNoCallbackSignal<C> : Signal<C> {}
}
