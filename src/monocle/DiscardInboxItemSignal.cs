/*
 * Strange signal with one payload of type T and no members.
 */
using strange.extensions.signal.impl;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{
	public class DiscardInboxItemSignal<T> : Signal<T>
	{
	}
}
