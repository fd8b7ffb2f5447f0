using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Dispatched when the chat server connection is lost or closed.
	/// </summary>
	public class ChatServerDisconnectedSignal : Signal
	{
	}
}
