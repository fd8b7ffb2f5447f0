/*
 * Empty subclass of Strange's Signal, dispatching one argument of type T.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class ShowSquadSelectionViewSignal<T> : Signal<T>
    {
    }
}
