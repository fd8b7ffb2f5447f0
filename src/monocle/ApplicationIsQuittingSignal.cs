/*
 * Declares a distinct signal type with no payload, so injection can bind it separately.
 */
using UnityEngine;

using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ApplicationIsQuittingSignal : Signal
    {
    }
}
