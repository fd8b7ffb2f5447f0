/*
 * Generic StrangeIoC signal; the context binds it to EndMissionCommand.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{	
	public class EndMissionSignal<T> : strange.extensions.signal.impl.Signal<T>{}
}
