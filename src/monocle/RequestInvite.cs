/*
 * Sends a request to join the guild given by guildID and reports the outcome. Execute shows the
 * sync popup before calling the server, and both callbacks hide it again. Success only signals
 * that the player model changed and then runs the caller's callback, without reading the response.
 * Errors show a popup and run no callback.
 */
namespace jalvabex.prirovex.monocle
{
	using System;
	using jalvabex.prirovex.sharedcomponents.popupmanager;
	using monocle.server;
	using monocle.server.Requests;
	using strange.extensions.command.impl;
	using jalvabex.prirovex.sharedcomponents.core;

	/// <summary>
	/// Params for RequestInviteSignal; callback is invoked unconditionally on success, so it must
	/// be set.
	/// </summary>
	public class RequestInviteParams
	{
		public string guildID;
		public Action callback;
	}

	public class RequestInviteCommand : Command
	{
		[Inject]
		public RequestInviteParams requestInviteParams { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager().RequestToJoinGuild(requestInviteParams.guildID, SuccessCB, ErrorCB);
		}

		public void SuccessCB(UpdateGuildResponse response)
		{
			showServerSyncPopupSignal.Dispatch(false);
			playerModelUpdatedSignal.Dispatch();
			requestInviteParams.callback();
		}

		public void ErrorCB(string httpError, ErrorResponse errorResponse)
		{
			showServerSyncPopupSignal.Dispatch(false);

			Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
			popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");

			// An already-pending request gets a localized message, and every other error shows the
			// server's message.
			if (errorResponse.err == "GUILD_PLAYER_ALREADY_INVITED") {
				popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.AlreadyRequested");
			} else {
				popupInfo.descriptionText = errorResponse.message;
			}
			
			showPopup1Signal.Dispatch(popupInfo);
		}
	}
}
