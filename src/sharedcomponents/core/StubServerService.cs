/*
 * No-op IServerService: both getters return null and CreateChatServerManager does nothing, so
 * callers must cope with null managers.
 */
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.chat;
using jalvabex.prirovex.monocle.server.chat.protocol;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents.core {
	public class StubServerService : IServerService {
		public ServerManager GetServerManager() {
			return null;
		}

		public IChatServerManager GetChatServerManager () {
			return null;
		}

		public void CreateChatServerManager () {
		}
	}
}
