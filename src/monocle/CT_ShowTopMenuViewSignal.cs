/*
 * Empty Signal subclass, bound by the context as a cross-context singleton carrying IViewParams.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class CT_ShowTopMenuViewSignal<T> : Signal<T>
    {
    }
}
