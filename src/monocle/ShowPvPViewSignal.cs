/*
 * Defines a Strange signal type carrying one argument of type T.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowPvPViewSignal<T> : Signal<T>
	{}
}
