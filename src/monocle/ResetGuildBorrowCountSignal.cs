/*
 * Empty subclass of Strange's Signal, carrying one argument of type T.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ResetGuildBorrowCountSignal<T> : Signal<T>
    {
    }
}
