/*
 * A generic StrangeIoC signal with no members of its own, told apart only by its type.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle 
{
    public class ShowDebugCommandsViewSignal<T> : Signal<T>
    {
    }   
}
