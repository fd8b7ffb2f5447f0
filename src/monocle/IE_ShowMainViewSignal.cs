/*
 * Declares an empty Signal subclass that dispatches one argument of type T.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;

namespace jalvabex.prirovex.monocle
{
    public class IE_ShowMainViewSignal<T> : Signal<T>
    {
    }
}
