/*
 * Declares two signal types: one that hides the PvP 3D view with no payload, and one that shows it
 * with a payload of the type given as T.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class HidePvP3DViewSignal : Signal { }
    public class ShowPvP3DViewSignal<T> : Signal<T> { }
}
