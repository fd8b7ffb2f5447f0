/*
 * Strange signal with one payload of type T and no members.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class DiscardAllGuildInvitesSignal<T> : Signal<T>
	{
	}
}
