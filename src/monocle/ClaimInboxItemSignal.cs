/*
 * Strange signal with one payload of type C and no members.
 */
using strange.extensions.signal.impl;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{
	public class ClaimInboxItemSignal<C> : Signal<C>
	{
	}
}
