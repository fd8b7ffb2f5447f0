/*
 * Signal carrying one payload of type T under its own distinct type.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowChatBarViewSignal<T> : Signal<T>
    {

    }
}
