/*
 * Declares three one-parameter strange Signal types, named for showing the shipments view, the
 * store view and a store panel.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class ShowShipmentsViewSignal<T> : Signal<T>
    {
    }

    public class ShowStoreViewSignal<T> : Signal<T>
    {
    }

    public class ShowStorePanel<P> : Signal<P>
    {
    }
}
