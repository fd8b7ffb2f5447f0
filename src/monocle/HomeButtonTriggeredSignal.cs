/*
 * Parameterless Strange signal with no members of its own.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle {
    public class HomeButtonTriggeredSignal : Signal
	{
    }
}
