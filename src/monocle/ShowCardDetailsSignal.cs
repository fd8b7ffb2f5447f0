/*
 * Signal carrying one payload of type C for showing card details.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
	{
	public class ShowCardDetailsSignal<C> : Signal<C>
		{
		}
	}
