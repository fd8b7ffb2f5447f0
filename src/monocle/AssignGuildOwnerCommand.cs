/*
 * Transfers guild ownership to another player through the server manager and shows a sync
 * indicator while the request runs. On success, the returned guild replaces the player's cached
 * guild info and a model-updated signal fires before the caller's success callback runs. On
 * failure, only the server's error code goes to the failure callback, and no popup is shown here.
 * Both callbacks are optional.
 */
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class AssignGuildOwnerCommand : Command
	{
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		/// <summary>
		/// Carries the new owner's player ID and the optional success and failure callbacks.
		/// </summary>
		[Inject] public AssignGuildOwnerParams parameters { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);

			serverService.GetServerManager()
				.TransferGuildOwnership(
					parameters.playerID,
					delegate(UpdateGuildResponse response)
					{
						showServerSyncPopupSignal.Dispatch(false);
						playerService.UpdateGuildInfo(response.guild);
						playerModelUpdatedSignal.Dispatch();
						if (parameters.successCallback != null)
						{
							parameters.successCallback();
						}
					},
					delegate(string httpError, ErrorResponse errorResponse)
					{
						showServerSyncPopupSignal.Dispatch(false);
						if (parameters.failureCallback != null)
						{
							parameters.failureCallback(errorResponse.err);
						}
					});
		}
	}

	public class AssignGuildOwnerSignal<T> : Signal<T>
	{
	}
}
