/*
 * Generic StrangeIoC signal, bound in the context as a cross-context singleton.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{	
	public class ShowCampaignViewSignal<T> : strange.extensions.signal.impl.Signal<T>{}  
}
