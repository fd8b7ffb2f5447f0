/*
 * Strange signal with one payload of type B and no members.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowHudHomeButtonSignal<B> : Signal<B>
	{
	}
}
