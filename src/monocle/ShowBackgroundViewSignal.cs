/*
 * An empty Signal<T> subtype that gives the background show signal its own injection key.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class ShowBackgroundViewSignal<T> : Signal<T>
	{
	}
}
