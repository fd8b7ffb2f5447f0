/*
 * Generic StrangeIoC signal; the context binds it to ResetAttemptTicketsCommand.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{	
	public class ResetAttemptTicketsSignal<T> : strange.extensions.signal.impl.Signal<T>{}
}
