/*
 * Removes a member from the guild by player ID through the server and shows the sync indicator
 * while waiting. Success replaces the cached guild with the server's updated copy, fires the
 * model-updated signal and runs the caller's callback. Failure shows a localized error popup and
 * runs no callback.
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
	/// <summary>
	/// The callback runs only on a successful kick and is invoked directly, so it must be non-null.
	/// </summary>
	public class KickGuildMemberParams
	{
		public String playerID;
		public Action callback;
	}

	public class KickGuildMemberSignal<C> : Signal<C>
	{
	}

	public class KickGuildMemberCommand : Command
	{
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public KickGuildMemberParams parameters { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager()
				.KickMemberFromGuild(parameters.playerID,
				delegate(UpdateGuildResponse response)
				{
					showServerSyncPopupSignal.Dispatch(false);
					playerService.UpdateGuildInfo(response.guild);
					playerModelUpdatedSignal.Dispatch();
					parameters.callback();
				},
				delegate(String httpError, ErrorResponse errorResponse)
				{
					showServerSyncPopupSignal.Dispatch(false);

					var popupInfo = new Panel1ChoiceInfo();
					popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
					popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");

					// For err GUILD_MEMBER_LEFT, the popup shows the localized member-left text.
					// Any other code shows errorResponse.message.
					switch (errorResponse.err)
					{
					case "GUILD_MEMBER_LEFT":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildMemberLeft");
						break;
					default:
						popupInfo.descriptionText = errorResponse.message;
						break;
					}

					showPopup1Signal.Dispatch(popupInfo);
				});
		}
	}
}
