/*
 * Declares a one-argument Strange signal type that injection can bind.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowQuestsViewSignal<T> : global::strange.extensions.signal.impl.Signal<T> { };

}
