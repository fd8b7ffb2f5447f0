/*
 * Mediates between the chat view and the chat server. It tracks which server channels are joined,
 * maps UI channel ids such as "guildMembers_" to server ids built from the player's guild and
 * island PvP data, and shows incoming messages that belong to the selected channel. On connect it
 * rebuilds the channel list, authenticates with it and reselects the current channel; on
 * disconnect it forgets channels and saved messages. Guild and island change signals join new
 * channels, leave stale ones and fall back to global when the current channel is no longer
 * allowed. A permissions error from the server keeps guild channels out until guild info is
 * refetched on a later connect.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using System;
using jalvabex.prirovex.monocle.server.chat.protocol;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle {
	public class ChatViewMediator : EventMediator {
		/// <summary>
		/// Cap on saved messages; for example, enqueuing the 501st message removes the oldest, so
		/// 500 remain.
		/// </summary>
		private const int MAX_SAVED_MESSAGES = 500;

		/// <summary>
		/// The UI id is what the view passes in (for example "guildMembers_"), and the actual id is
		/// the server channel it maps to ("guildMembers_" plus the guild id); both start as global,
		/// which maps to itself.
		/// </summary>
		private string currentChannelUiID = "global";
		private string currentChannelActualID = "global";

		/// <summary>
		/// Server channel ids taken as joined; DoJoinChannel and DoLeaveChannel keep it in step
		/// with their join and leave calls, and a disconnect empties it.
		/// </summary>
		private List<string> joinedChannels = new List<string>();
		/// <summary>
		/// Messages from every channel, oldest first, kept so that switching channels can redisplay
		/// them.
		/// </summary>
		private Queue<ChatServerMessage> receivedMessages = new Queue<ChatServerMessage>();

		/// <summary>
		/// Set when the server reports INSUFFICIENT_PERMISSIONS; while it is true,
		/// BuildInitialChannelsList skips guild channels and ValidateCurrentChannel treats the
		/// player as guildless.
		/// </summary>
		private bool needToReloadInfo = false;

		[Inject]
		public ChatView view {get;set;}

		[Inject]
		public SetupSignal setupSignal {get;set;}

		[Inject]
		public StartSignal readySignal {get;set;}

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal {get;set;}

		[Inject]
		public ChatMessageReceivedSignal chatMessageReceivedSignal {get;set;}

		[Inject]
		public ChatServerConnectedSignal chatServerConnectedSignal {get;set;}

		[Inject]
		public ChatServerDisconnectedSignal chatServerDisconnectedSignal {get;set;}

		[Inject]
		public PvpIslandChangedSignal pvpIslandChangedSignal {get;set;}

		[Inject]
		public GuildStateChangedSignal guildStateChangedSignal {get;set;}
		
		[Inject]
		public IServerService serverService {get;set;}

		[Inject]
		public TimeService timeService {get;set;}

		[Inject]
		public PlayerService playerService {get;set;}
		
		public override void OnRegister() {
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			playerModelUpdatedSignal.AddListener(OnPlayerModelUpdated);
			chatServerConnectedSignal.AddListener(OnChatServerConnected);
			chatServerDisconnectedSignal.AddListener(OnChatServerDisconnected);
			chatMessageReceivedSignal.AddListener(OnChatMessageReceived);
			view.OnMessageEntered += HandleChatMessageEntered;
			view.OnChannelSelected += HandleChannelSelected;
			pvpIslandChangedSignal.AddListener(HandlePvpIslandChanged);
			guildStateChangedSignal.AddListener(HandleGuildStateChanged);
		}
		
		public override void OnRemove() {
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			playerModelUpdatedSignal.RemoveListener(OnPlayerModelUpdated);
			chatServerConnectedSignal.RemoveListener(OnChatServerConnected);
			chatServerDisconnectedSignal.RemoveListener(OnChatServerDisconnected);
			chatMessageReceivedSignal.RemoveListener(OnChatMessageReceived);
			pvpIslandChangedSignal.RemoveListener(HandlePvpIslandChanged);
			guildStateChangedSignal.RemoveListener(HandleGuildStateChanged);
		}

		protected void OnSetupDetected() {
			if(view != null) { 
				view.Hide();
			}
		}
		
		protected void OnStartDetected() {
			if(view != null) {
				view.Init();
			}
		}
		
		/// <summary>
		/// The view refreshes first, then the current channel is checked against the updated player
		/// data.
		/// </summary>
		protected void OnPlayerModelUpdated() {
			view.OnPlayerModelUpdated();
			ValidateCurrentChannel();
		}

		protected void OnChatServerConnected() {
			view.AddRawMessage(LocalizationManager.GetInstance().GetString("kLang_Chat.Connected"), timeService.s.coreTime);
			// The list is rebuilt before Authenticate receives it; since the list then already
			// holds those ids, HandleChannelSelected below makes no separate JoinChannel call for
			// them.
			BuildInitialChannelsList();
			ValidateCurrentChannel();
			serverService.GetChatServerManager().Authenticate(serverService.GetServerManager().SessionID, joinedChannels.ToArray());
			serverService.GetChatServerManager().ReplayLog();
			HandleChannelSelected(currentChannelUiID);

			// The flag is cleared once the refetch succeeds, so later connects include guild channels again.
			if(needToReloadInfo) {
				// On failure only a warning is logged and the flag stays set.
				serverService.GetServerManager().GetCurrentGuild((resp) => {
					needToReloadInfo = false;
					playerService.UpdateGuildInfo(resp.guild);
				}, (httpErr, errResp) => {
					Debug.LogWarningFormat("[ChatViewMediator] Failed to fetch refreshed guild info {0} {1}", httpErr, errResp);
				});
			}
		}

		protected void OnChatServerDisconnected() {
			// Clearing both means the next connect rebuilds channels from scratch, and messages
			// received before the drop can no longer be redisplayed.
			joinedChannels.Clear();
			receivedMessages.Clear();

			view.AddRawMessage(LocalizationManager.GetInstance().GetString("kLang_Error.ChatConnection"), timeService.s.coreTime);
		}

		/// <summary>
		/// Filters in order: null messages, the ACK pseudo-channel, ERR reports, then messages
		/// missing a sender or text; only the rest are shown and saved.
		/// </summary>
		protected void OnChatMessageReceived(ChatServerMessage message) {
			if(message == null) {
				return;
			}
			if(message.channel == "ACK") {
				return;
			}
			if(message.channel == "ERR") {
				if(message.message == "INSUFFICIENT_PERMISSIONS") {
					Debug.Log("[ChatViewMediator] Chat server reports permissions issue; need to reload player info to check guild membership info");
					// Only this error sets the flag, which takes effect on the next connect
					// through BuildInitialChannelsList and the guild refetch.
					needToReloadInfo = true;
				} else {
					Debug.LogWarningFormat("[ChatViewMediator] Unknown chat error {0}", message.message);
				}
				return;
			}
			if(message.senderName == null || message.message == null) {
				Debug.LogWarning("bad chat message?");
				return;
			}

			// Write to screen...
			MaybeDisplayMessage(message);

			// ...and also save off for cross-channel views...
			receivedMessages.Enqueue(message);
			while(receivedMessages.Count > MAX_SAVED_MESSAGES) {
				receivedMessages.Dequeue();
			}
		}

		/// <summary>
		/// Shows a message only if its channel equals the current actual id, labelled by prefix;
		/// for example, "guildAdmins_g42" displays as "guild admins", and an unmatched channel logs
		/// a warning and shows "???".
		/// </summary>
		private void MaybeDisplayMessage(ChatServerMessage message) {
			if(message.channel != null && message.channel == currentChannelActualID) {
				string displayChannel = null;
				if(message.channel == null) {
					displayChannel = "system";
				} else if(message.channel == "global") {
					displayChannel = "global";
				} else if(message.channel.StartsWith("guildMembers_")) {
					displayChannel = "guild";
				} else if(message.channel.StartsWith("guildAdmins_")) {
					displayChannel = "guild admins";
				} else if(message.channel.StartsWith("pvpIsland_")) {
					displayChannel = "island";
				} else {
					Debug.LogWarningFormat("Unknown chat channel {0}", message.channel);
					displayChannel = "???";
				}

				view.AddMessage(message.id, message.senderName, message.senderPlayerID, message.message, displayChannel, message.timestamp);
			}
		}

		/// <summary>
		/// Text always goes to the actual server channel id, not the UI id.
		/// </summary>
		private void HandleChatMessageEntered(string message) {
			serverService.GetChatServerManager().SendMessage(currentChannelActualID, message);
		}

		/// <summary>
		/// Maps the UI id, joins if needed, and only then switches the current ids; if the mapping
		/// fails, the previous channel stays selected.
		/// </summary>
		private void HandleChannelSelected(string channelID) {
			if(serverService.GetChatServerManager() == null) {
				return;
			}

			string actualChannelID = DetermineActualChannelID(channelID);

			if(string.IsNullOrEmpty(actualChannelID)) {
				Debug.LogWarning("Failed to join channel (channel ID validation failed)");
				return;
			}

			DoJoinChannel(actualChannelID);

			// Set this as the active channel and replay any messages we've marked as pending
			currentChannelUiID = channelID;
			currentChannelActualID = actualChannelID;
			// Every saved message goes through MaybeDisplayMessage, which displays only those from
			// the newly selected channel.
			foreach(ChatServerMessage msg in receivedMessages) {
				MaybeDisplayMessage(msg);
			}
		}

		/// <summary>
		/// Does nothing while disconnected, so the channel is neither joined nor recorded; a
		/// channel already listed is not joined again. Each new join also asks for that channel's
		/// log replay.
		/// </summary>
		private void DoJoinChannel(string actualChannelID) {
			if(!serverService.GetChatServerManager().IsConnected) {
				Debug.LogWarning("[ChatViewMediator] can't join channel because csm isn't connected");
				return;
			}

			// Only join the channel and add it to our list if we haven't joined it yet...
			if(!joinedChannels.Contains(actualChannelID)) {
				serverService.GetChatServerManager().JoinChannel(actualChannelID);
				serverService.GetChatServerManager().ReplayLog(actualChannelID);
				joinedChannels.Add(actualChannelID);
			}
		}

		private void DoLeaveChannel(string actualChannelID) {
			// If we're in the channel, leave it an remove it from our list!
			if(joinedChannels.Contains(actualChannelID)) {
				serverService.GetChatServerManager().LeaveChannel(actualChannelID);
				joinedChannels.Remove(actualChannelID);
			}
		}

		/// <summary>
		/// Returns the server channel id for a UI id, or an empty string when the player may not
		/// use it: not registered for island PvP, not in a guild, not a guild admin, or an unknown
		/// id. Each refusal logs an error.
		/// </summary>
		private string DetermineActualChannelID(string channelID) {
			string ret;

			// validate global
			if(channelID == "global") {
				ret = channelID;
			// validate island
			} else if("pvpIsland_".StartsWith(channelID)) {
				if(!playerService.IsPlayerRegisteredForIslandPvP()) {
					Debug.LogError("Player isn't registered for island PvP");
					return string.Empty;
				}

				// Island ids join tier, shard and tier version; for example, tier 3, shard 7,
				// version 2 gives "pvpIsland_3_7_2", so any change to those values yields a
				// different channel.
				ret = string.Format("{0}{1}_{2}_{3}", "pvpIsland_", playerService.GetPlayerIslandPvPTier(), playerService.GetPlayerIslandPvPShardID(), playerService.GetPlayerIslandPvPTierVersion());
			} else {
				// can't do anything for people who aren't in guilds. validate actual guild channels below
				GuildInfo guildInfo = playerService.GetPlayerGuildInfo();
				if(guildInfo == null) {
					Debug.LogError("Player isn't in a guild");
					return string.Empty;
				}

				// validate admin
				if("guildAdmins_".StartsWith(channelID)) {
					string myID = playerService.GetPlayerID();
					// The owner counts as an admin even when absent from the admins list.
					bool amIAdmin = guildInfo.owner.id == myID || guildInfo.admins.Find((pi) => { return pi.id == myID; }) != null;
					if(!amIAdmin) {
						Debug.LogError("Player isn't a guild admin");
						return string.Empty;
					}

					ret = string.Format("{0}{1}", "guildAdmins_", guildInfo.id);
				// validate member
				} else if("guildMembers_".StartsWith(channelID)) {
					ret = string.Format("{0}{1}", "guildMembers_", guildInfo.id);
				} else {
					Debug.LogErrorFormat("Unknown channel requested: {0}", channelID);
					return string.Empty;
				}
			}

			return ret;
		}

		/// <summary>
		/// Rebuilds the channel set passed to Authenticate: global always, the guild member and
		/// admin channels only while the flag is clear and the player qualifies, and the island
		/// channel when the player is registered.
		/// </summary>
		private void BuildInitialChannelsList() {
			joinedChannels.Clear();

			joinedChannels.Add("global");

			if(!needToReloadInfo) {
				GuildInfo guildInfo = playerService.GetPlayerGuildInfo();
				string myID = playerService.GetPlayerID();
				bool inGuild = guildInfo != null;
				if(inGuild) {
					bool amIOwner = inGuild && guildInfo.owner != null && guildInfo.owner.id == myID;
					bool amIAdmin = inGuild && (amIOwner || (guildInfo.admins != null && guildInfo.admins.Find((pi) => { return pi.id == myID; }) != null));

					// Guild chat is available for all guild members...
					joinedChannels.Add(DetermineActualChannelID("guildMembers_"));
					// and the admin chat channel is for admins only
					if(amIAdmin) {
						joinedChannels.Add(DetermineActualChannelID("guildAdmins_"));
					}
				}
			}
			
			// Island channel is available only if player has registered for IslandPvP
			bool registeredForIslandPvP = playerService.IsPlayerRegisteredForIslandPvP();
			if(registeredForIslandPvP) {
				joinedChannels.Add(DetermineActualChannelID("pvpIsland_"));
			}
		}

		private void ValidateCurrentChannel() {
			// Null guild info while the flag is set makes both guild channels count as
			// unavailable.
			GuildInfo guildInfo = needToReloadInfo ? null : playerService.GetPlayerGuildInfo();
			string myID = playerService.GetPlayerID();
			bool inGuild = guildInfo != null;
			bool amIOwner = inGuild && guildInfo.owner != null && guildInfo.owner.id == myID;
			bool amIAdmin = inGuild && (amIOwner || (guildInfo.admins != null && guildInfo.admins.Find((pi) => { return pi.id == myID; }) != null));
			// The last test also reverts when the current channel is not in joinedChannels, for
			// example after a join was skipped while disconnected.
			bool registeredForIslandPvP = playerService.IsPlayerRegisteredForIslandPvP();

			// If current channel doesn't exist revert to global
			if((currentChannelActualID.StartsWith("guildMembers_") && !inGuild)
			|| (currentChannelActualID.StartsWith("guildAdmins_") && !amIAdmin)
			|| (currentChannelActualID.StartsWith("pvpIsland_") && !registeredForIslandPvP)
			|| (!joinedChannels.Contains(currentChannelActualID))) {
				// The fallback goes through the view's button handler rather than setting the ids
				// here.
				view.OnChannelButtonClicked("global");
			}
		}

		/// <summary>
		/// Leaves every joined island channel except the one matching the player's current tier,
		/// shard and version, which is joined if needed; for example, with pvpIsland_3_7_1 joined
		/// and pvpIsland_3_7_2 now current, the new one is joined and the old one left.
		/// </summary>
		private void HandlePvpIslandChanged() {
			if(serverService.GetChatServerManager() == null) {
				return;
			}

			List<string> toLeave = joinedChannels.FindAll((string channel) => { return channel.StartsWith("pvpIsland_"); });
			
			if(playerService.IsPlayerRegisteredForIslandPvP()) {
				string channelID = DetermineActualChannelID("pvpIsland_");
				toLeave.Remove(channelID);

				DoJoinChannel(channelID);
			}

			toLeave.ForEach(DoLeaveChannel);

			ValidateCurrentChannel();
		}

		/// <summary>
		/// Uses the same leave-and-rejoin pattern for guild channels but reads guild info directly,
		/// so needToReloadInfo is ignored here. Leaving a guild drops both guild channels; losing
		/// admin rights drops only the admin one.
		/// </summary>
		private void HandleGuildStateChanged() {
			if(serverService.GetChatServerManager() == null) {
				return;
			}

			GuildInfo guildInfo = playerService.GetPlayerGuildInfo();
			string myID = playerService.GetPlayerID();
			bool inGuild = guildInfo != null;
			bool amIOwner = inGuild && guildInfo.owner != null && guildInfo.owner.id == myID;
			bool amIAdmin = inGuild && (amIOwner || (guildInfo.admins != null && guildInfo.admins.Find((pi) => { return pi.id == myID; }) != null));

			// Re-join guild channels
			List<string> toLeave = joinedChannels.FindAll((string channel) => { return channel.StartsWith("guildAdmins_") || channel.StartsWith("guildMembers_"); });
			if(inGuild) {
				string channelID = DetermineActualChannelID("guildMembers_");
				toLeave.Remove(channelID);

				DoJoinChannel(channelID);
			}

			if(amIAdmin) {
				string channelID = DetermineActualChannelID("guildAdmins_");
				toLeave.Remove(channelID);
				
				DoJoinChannel(channelID);
			}

			toLeave.ForEach(DoLeaveChannel);

			ValidateCurrentChannel();
		}
	}
}
