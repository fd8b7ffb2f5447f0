/*
 * Parameterless Strange signal; Dispatch calls every listener with no arguments.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class HideAnyFtuePopupViewSignal : Signal
    {
    }
}
