/*
 * Invites another player to the current guild through the server and shows a sync indicator during
 * the request. Success refreshes the cached guild and runs successCallback, without sending the
 * model-updated signal. On failure, a popup explains the error. Only after the popup is confirmed
 * does the command report back, passing whether the local guild state should be treated as
 * changed.
 */
using System;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class InvitePlayerToGuildParams
	{
		public PlayerInfo playerInfo;
		public Action successCallback;
		public Action<bool> errorCallback;
	}

	public class InvitePlayerToGuildSignal<T> : Signal<T>
	{
	}

	public class InvitePlayerToGuildCommand : Command
	{
		[Inject] public InvitePlayerToGuildParams invitePlayerToGuildParams { get; set; }
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject] public GuildStateChangedSignal guildStateChangedSignal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager()
				.InvitePlayerToGuild(invitePlayerToGuildParams.playerInfo.id, delegate(UpdateGuildResponse response)
				{
					showServerSyncPopupSignal.Dispatch(false);
					playerService.UpdateGuildInfo(response.guild);
					invitePlayerToGuildParams.successCallback();
				},
				delegate(string httpError, ErrorResponse errorResponse)
				{
					showServerSyncPopupSignal.Dispatch(false);
					var popupInfo = new Panel1ChoiceInfo();
					popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
					popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
					// Set only for GUILD_MEMBER_LEFT and ADMIN_ACCESS_REQUIRED, the codes after
					// which the guild state is treated as changed. Duplicate-invite and
					// existing-membership codes leave it false.
					bool guildStateChanged = false;
					switch (errorResponse.err)
					{
					case "GUILD_PLAYER_ALREADY_INVITED":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.AlreadyInvited");
						break;
					case "GUILD_MEMBERSHIP_EXISTS":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.AlreadyInGuild");
						break;
					case "GUILD_MEMBER_LEFT":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.NoLongerInGuild");
						guildStateChanged = true;
						break;
					case "ADMIN_ACCESS_REQUIRED":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.NotGuildAdmin");
						guildStateChanged = true;
						break;
					default:
						popupInfo.descriptionText = errorResponse.message;
						break;
					}

					// Runs when the popup is confirmed. errorCallback gets the flag first, and
					// GuildStateChangedSignal fires afterwards only when the flag is true. For
					// example, ADMIN_ACCESS_REQUIRED yields errorCallback(true) plus a dispatch,
					// while an unknown code yields errorCallback(false) and no dispatch.
					popupInfo.callback = delegate()
					{
						invitePlayerToGuildParams.errorCallback(guildStateChanged);
						if (guildStateChanged)
						{
							guildStateChangedSignal.Dispatch();
						}
					};
					showPopup1Signal.Dispatch(popupInfo);
				});
		}
	}
}
