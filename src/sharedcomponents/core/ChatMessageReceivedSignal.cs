using strange.extensions.signal.impl;
using jalvabex.prirovex.monocle.server.chat.protocol;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Carries each message the chat server sends.
	/// </summary>
	public class ChatMessageReceivedSignal : Signal<ChatServerMessage>
	{
	}
}
