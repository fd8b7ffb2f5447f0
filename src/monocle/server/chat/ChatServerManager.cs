// Chat protocol: newline-delimited JSON over TCP, UTF-8, one JSON object per line.
// The client connects to the game server's host (config.json gameServerHostname) on port
// config.json chatServerPort, and reconnects RECONNECT_DELAY_SEC after a lost connection.
//
// Client -> server ("type" names the command):
//   {"type":"AUTH","sessionID":"<game session guid>","channels":["global","guildMembers_<id>",...]}
//       identifies the player by the session from the game server's auth, and joins the channels
//   {"type":"JOIN","channel":"<channel>"}
//   {"type":"LEAVE","channel":"<channel>"}
//   {"type":"REPLAY","channel":"<channel>"}   recent messages of that channel, oldest first;
//   {"type":"REPLAY"}                          without "channel": of every joined channel
//   {"type":"SEND","channel":"<channel>","message":"<text>"}
//       the server stamps id, sender and time and sends the message to every client in the
//       channel, the sender included
//
// Server -> client:
//   {"id":"<id>","channel":"<channel>","senderName":"<name>","senderPlayerID":"<player id>",
//    "message":"<text>","timestamp":<milliseconds since 1970-01-01 UTC>}
//   {"channel":"ACK","message":"<command type>"}        a command was carried out
//   {"channel":"ERR","message":"<error code>"}           a command was refused, e.g.
//       NOT_AUTHENTICATED (a command before AUTH or an unknown session) or
//       INSUFFICIENT_PERMISSIONS (a guild channel of another guild, an admin channel for a
//       non-admin)
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.chat.protocol;

namespace jalvabex.prirovex.monocle.server.chat
{
	/// <summary>
	/// The chat server client: keeps the connection up, turns the calls into protocol lines and
	/// the received lines into ChatServerMessages, all on the main thread (Update). Needs
	/// LocalConfService and ConnectionManager set before it connects.
	/// </summary>
	public class ChatServerManager : MonoBehaviour, IChatServerManager
	{
		private const float RECONNECT_DELAY_SEC = 5f;

		public ILocalConfigService LocalConfService { get; set; }

		public DefaultChatServerConnectionManager ConnectionManager { get; set; }

		public event Action OnConnected = delegate { };
		public event Action OnDisconnected = delegate { };
		public event Action<ChatServerMessage> OnMessageReceived = delegate { };

		/// <summary>
		/// Connected as reported to listeners, i.e. after OnConnected and before OnDisconnected.
		/// </summary>
		public bool IsConnected { get; private set; }

		private float reconnectTimer = 0f;

		private void Update()
		{
			if (ConnectionManager == null)
			{
				return;
			}

			string line;
			while ((line = ConnectionManager.ReadLine()) != null)
			{
				HandleLine(line);
			}

			if (ConnectionManager.IsConnected && !IsConnected)
			{
				IsConnected = true;
				Debug.Log("[ChatServerManager] Connected");
				OnConnected();
			}
			else if (!ConnectionManager.IsConnected && IsConnected)
			{
				IsConnected = false;
				reconnectTimer = RECONNECT_DELAY_SEC;
				Debug.LogWarning("[ChatServerManager] Disconnected");
				OnDisconnected();
			}

			if (!IsConnected && !ConnectionManager.IsConnecting)
			{
				reconnectTimer -= Time.deltaTime;
				if (reconnectTimer <= 0f)
				{
					reconnectTimer = RECONNECT_DELAY_SEC;
					Connect();
				}
			}
		}

		private void OnDestroy()
		{
			if (ConnectionManager != null)
			{
				ConnectionManager.Close();
			}
		}

		private void Connect()
		{
			if (LocalConfService == null || LocalConfService.conf == null)
			{
				return;
			}

			LocalConfiguration config = LocalConfService.conf.config;
			if (string.IsNullOrEmpty(config.gameServerHostname) || config.chatServerPort <= 0)
			{
				Debug.LogWarning("[ChatServerManager] No chat server configured");
				return;
			}

			ConnectionManager.Connect(config.gameServerHostname, config.chatServerPort);
		}

		public void Authenticate(Guid sessionID, string[] channels)
		{
			Send(new Dictionary<string, object> {
				{ "type", "AUTH" },
				{ "sessionID", sessionID.ToString() },
				{ "channels", channels ?? new string[0] }
			});
		}

		public void ReplayLog(string channel = null)
		{
			Dictionary<string, object> command = new Dictionary<string, object> { { "type", "REPLAY" } };
			if (channel != null)
			{
				command.Add("channel", channel);
			}
			Send(command);
		}

		public void JoinChannel(string channel)
		{
			Send(new Dictionary<string, object> { { "type", "JOIN" }, { "channel", channel } });
		}

		public void LeaveChannel(string channel)
		{
			Send(new Dictionary<string, object> { { "type", "LEAVE" }, { "channel", channel } });
		}

		public void SendMessage(string channel, string message)
		{
			Send(new Dictionary<string, object> { { "type", "SEND" }, { "channel", channel }, { "message", message } });
		}

		/// <summary>
		/// Commands given while disconnected are dropped; the next connect starts over with AUTH.
		/// </summary>
		private void Send(Dictionary<string, object> command)
		{
			if (!IsConnected)
			{
				Debug.LogWarningFormat("[ChatServerManager] Not connected, {0} dropped", command["type"]);
				return;
			}
			ConnectionManager.WriteLine(JsonMapper.ToJson(command));
		}

		private void HandleLine(string line)
		{
			ChatServerMessage message;
			try
			{
				JsonData data = JsonMapper.ToObject(line);
				message = new ChatServerMessage {
					id = GetString(data, "id"),
					channel = GetString(data, "channel"),
					senderName = GetString(data, "senderName"),
					senderPlayerID = GetString(data, "senderPlayerID"),
					message = GetString(data, "message"),
					timestamp = GetTimestamp(data, "timestamp")
				};
			}
			catch (Exception e)
			{
				Debug.LogWarningFormat("[ChatServerManager] Unreadable line {0}: {1}", line, e.Message);
				return;
			}

			OnMessageReceived(message);
		}

		private static string GetString(JsonData data, string key)
		{
			if (!data.Keys.Contains(key) || data[key] == null)
			{
				return null;
			}
			return data[key].IsString ? (string)data[key] : data[key].ToString();
		}

		private static DateTime? GetTimestamp(JsonData data, string key)
		{
			if (!data.Keys.Contains(key) || data[key] == null)
			{
				return null;
			}
			JsonData value = data[key];
			long ms = value.IsLong ? (long)value : value.IsInt ? (int)value : (long)(double)value;
			return TimeManager.JavaTimeStampToDateTime(ms);
		}
	}
}
