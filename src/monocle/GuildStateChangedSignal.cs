/*
 * A parameterless signal announcing that the player's guild state changed.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class GuildStateChangedSignal : Signal
    {
    }
}
