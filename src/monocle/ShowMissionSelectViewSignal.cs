/*
 * Generic StrangeIoC signal carrying one payload of type T.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{	
	public class ShowMissionSelectViewSignal<T> : strange.extensions.signal.impl.Signal<T>{}  
}
