using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Bound as LogMessageSignal&lt;LogType, string&gt;: each message written to the Unity log,
	/// with its type.
	/// </summary>
	public class LogMessageSignal<T, U> : Signal<T, U>
	{
	}
}
