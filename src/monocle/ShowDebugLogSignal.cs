/*
 * A parameterless StrangeIoC signal, told apart from other signals only by its type.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle 
{
    public class ShowDebugLogSignal : Signal
    {
    }   
}
