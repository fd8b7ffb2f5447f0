/*
 * A strange signal type that dispatches one payload of type P.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class ShowTrainingViewSignal<P> : Signal<P> { };
}
