using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Dispatched when the chat server connection is up.
	/// </summary>
	public class ChatServerConnectedSignal : Signal
	{
	}
}
