using System;

namespace jalvabex.prirovex.monocle.server.chat.protocol
{
	/// <summary>
	/// A connection to the chat server. After OnConnected the client authenticates with its game
	/// session and the channels to join; messages of joined channels then arrive through
	/// OnMessageReceived.
	/// </summary>
	public interface IChatServerManager
	{
		event Action OnConnected;
		event Action OnDisconnected;
		event Action<ChatServerMessage> OnMessageReceived;

		bool IsConnected { get; }

		void Authenticate(Guid sessionID, string[] channels);

		/// <summary>
		/// Asks for the recent messages of one channel, or of every joined channel when channel is
		/// null.
		/// </summary>
		void ReplayLog(string channel = null);

		void JoinChannel(string channel);

		void LeaveChannel(string channel);

		void SendMessage(string channel, string message);
	}
}
