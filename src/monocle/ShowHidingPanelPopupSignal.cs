/*
 * One-argument signal; the initializer binds it closed over bool.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowHidingPanelPopupSignal<T> : Signal<T>
    {
    }
}
