/*
 * Signal with no payload, named for restarting the client.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{

	public class RestartClientSignal : Signal
	{
	}

}
