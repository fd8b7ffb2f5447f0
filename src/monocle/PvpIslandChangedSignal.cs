/*
 * Defines a Strange signal type that carries no arguments.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class PvpIslandChangedSignal : Signal
	{}
}
