using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.chat;
using jalvabex.prirovex.monocle.server.chat.protocol;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Gives access to the game server and chat server managers.
	/// </summary>
	public interface IServerService
	{
		ServerManager GetServerManager();

		/// <summary>
		/// Null until CreateChatServerManager has run.
		/// </summary>
		IChatServerManager GetChatServerManager();

		void CreateChatServerManager();
	}
}
