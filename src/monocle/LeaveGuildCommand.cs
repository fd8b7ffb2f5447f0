/*
 * Makes the player leave their guild on the server while the sync indicator is shown. On success,
 * the local guild info is set to null, listeners are notified and the callback runs. Any failure
 * shows the server's message in an error popup, with no special codes and no callback.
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
	/// The callback must be non-null. It is called only after a successful leave.
	/// </summary>
	public class LeaveGuildParams
	{
		public Action callback;
	}

	public class LeaveGuildSignal<T> : Signal<T>
	{
	}

	public class LeaveGuildCommand : Command
	{
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public LeaveGuildParams parameters { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager()
				.LeaveGuild(delegate(UpdateGuildResponse response)
					{
						showServerSyncPopupSignal.Dispatch(false);
						// Null marks the player as guildless. The response's guild is not used
						// here.
						playerService.UpdateGuildInfo(null);
						playerModelUpdatedSignal.Dispatch();
						parameters.callback();
					},
					delegate(string httpError, ErrorResponse errorResponse)
					{
						showServerSyncPopupSignal.Dispatch(false);
						var popupInfo = new Panel1ChoiceInfo();
						popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
						popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
						popupInfo.descriptionText = errorResponse.message;
						showPopup1Signal.Dispatch(popupInfo);
					});
		}
	}
}
