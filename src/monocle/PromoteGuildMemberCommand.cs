/*
 * Promotes a guild member on the server and syncs the local player model with the result. Execute
 * shows the sync popup and issues the request, and the success or error callback later hides it.
 * On success the returned guild replaces the stored guild info, listeners are told the model
 * changed, and then the caller's callback runs. On failure an error popup is shown and the
 * optional failure callback runs.
 */
namespace jalvabex.prirovex.monocle
{
	using jalvabex.prirovex.sharedcomponents.popupmanager;
	using monocle.server;
	using monocle.server.Requests;
	using strange.extensions.command.impl;
	using jalvabex.prirovex.sharedcomponents.core;

	public class PromoteGuildMemberCommand : Command
	{
		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		[Inject]
		public ShowPopup1ChoiceSignal<Panel1ChoiceInfo>	showPopup1Signal {get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public PromoteGuildMemberParams	parameters{get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager().PromoteGuildMember(parameters.playerID, SuccessCB, ErrorCB);
		}

		public void SuccessCB(UpdateGuildResponse response)
		{
			showServerSyncPopupSignal.Dispatch(false);
			playerService.UpdateGuildInfo(response.guild);
			playerModelUpdatedSignal.Dispatch();
			// Called without a null check, so promote params must always carry a callback, whereas
			// failureCallback is optional.
			parameters.callback();
		}

		public void ErrorCB(string httpError, ErrorResponse errorResponse)
		{
			showServerSyncPopupSignal.Dispatch(false);

			Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
			popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
			// Two known error codes get localized messages, and any other code falls back to the
			// server's own message text.
			switch (errorResponse.err)
			{
				case "ADMIN_LIST_FULL":
					popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildAdminListFull");
					break;
				case "GUILD_MEMBER_LEFT":
					popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildMemberLeft");
					break;
				default:
					popupInfo.descriptionText = errorResponse.message;
					break;
			}
			showPopup1Signal.Dispatch(popupInfo);

			if (parameters.failureCallback != null) {
				parameters.failureCallback();
			}
		}
	}
}
