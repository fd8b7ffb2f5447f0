/*
 * Withdraws a pending guild invitation for one player. Execute shows the sync popup and asks the
 * server to revoke by the player's id. On success the player is removed from the stored invitee
 * list, the model-updated signal fires, and the callback runs if one was given. Any error is shown
 * with the server's message as-is.
 */
namespace jalvabex.prirovex.monocle
{
	using System;
	using jalvabex.prirovex.sharedcomponents.popupmanager;
	using monocle.server;
	using monocle.server.Requests;
	using strange.extensions.command.impl;
	using jalvabex.prirovex.sharedcomponents.core;

	public class RevokeGuildInviteParams
	{
		/// <summary>
		/// The whole PlayerInfo is kept, not just its id, because the success path passes it to
		/// RemoveInviteeFromGuildInfo.
		/// </summary>
		public PlayerInfo playerInfo;
		public Action callback;
	}

	public class RevokeGuildInviteCommand : Command
	{
		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public RevokeGuildInviteParams parameters { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		[Inject]
		public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager().RevokeGuildInvitation(parameters.playerInfo.id, SuccessCB, ErrorCB);
		}

		public void SuccessCB(UpdateGuildResponse response)
		{
			showServerSyncPopupSignal.Dispatch(false);

			// Local removal happens only after the server confirms, so a failed revoke leaves the
			// invitee list unchanged.
			playerService.RemoveInviteeFromGuildInfo(parameters.playerInfo);
			playerModelUpdatedSignal.Dispatch();

			if (parameters.callback != null) {
				parameters.callback();
			}
		}

		public void ErrorCB(string httpError, ErrorResponse errorResponse)
		{
			showServerSyncPopupSignal.Dispatch(false);

			Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
			popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
			popupInfo.descriptionText = errorResponse.message;
			showPopup1Signal.Dispatch(popupInfo);
		}
	}
}
