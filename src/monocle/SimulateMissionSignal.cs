/*
 * Generic StrangeIoC signal; the context binds it to SimulateMissionCommand.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{	
	public class SimulateMissionSignal<T> : strange.extensions.signal.impl.Signal<T>{}  
}
