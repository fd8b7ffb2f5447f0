/*
 * Parameterless signal dispatched after claim or discard commands change the local inbox.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class InboxUpdatedSignal : Signal
    {
    }
}
