/*
 * A generic signal with one typed payload that declares nothing beyond its Signal<T> base.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ST_ShowMainViewSignal<T>: Signal<T>
    {
    }
}
