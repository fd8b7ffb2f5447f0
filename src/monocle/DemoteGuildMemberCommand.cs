/*
 * Asks the server to demote a guild member by player ID and shows the sync indicator while the
 * request is pending. Success refreshes the cached guild from the response, notifies listeners of
 * the model change and runs the caller's callback. Failure shows a localized error popup and does
 * not run the callback, so the caller hears nothing back on that path.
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
	/// The callback is required, because the success path calls it directly.
	/// </summary>
	public class DemoteGuildMemberParams
	{
		public string playerID;
		public Action callback;
	}

	public class DemoteGuildMemberSignal<T> : Signal<T>
	{
	}

	public class DemoteGuildMemberCommand : Command
	{
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject] public DemoteGuildMemberParams parameters { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);

			serverService.GetServerManager().DemoteGuildMember(parameters.playerID,
				response =>
				{
					showServerSyncPopupSignal.Dispatch(false);
					playerService.UpdateGuildInfo(response.guild);
					playerModelUpdatedSignal.Dispatch();
					parameters.callback();
				},
				delegate(string httpError, ErrorResponse errorResponse)
				{
					showServerSyncPopupSignal.Dispatch(false);

					var popupInfo = new Panel1ChoiceInfo();
					popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
					popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");

					// Only the member-left code gets its own text. For example, err
					// "GUILD_MEMBER_LEFT" shows the localized member-left string, while any other
					// code shows errorResponse.message as sent.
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
