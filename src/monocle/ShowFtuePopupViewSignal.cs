/*
 * Generic one-argument signal; the initializer binds it over ShowFtuePopupViewSignalParams.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowFtuePopupViewSignal<T> : Signal<T>
    {
    }
}
