using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Bound as ClientErrorSignal&lt;string&gt;: an error the client cannot recover from, with
	/// its message; the listener offers a restart.
	/// </summary>
	public class ClientErrorSignal<T> : Signal<T>
	{
	}
}
