/*
 * Claims the island PvP rewards from the server while the sync popup is shown. On success, the
 * awarded items are added to the player's inventory and the player model update is broadcast. The
 * popup is then hidden and the caller's callback runs. On failure, the popup is hidden and the
 * HTTP error and error response go to the shared failure signal; the callback is not called.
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
	public class CollectIslandRewardsParams
	{
		public Action callback;
	}

	public class CollectIslandRewardsCommand : Command 
	{
		[Inject]
		public CollectIslandRewardsParams parameters { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		[Inject]
		public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }



		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
	    	serverService.GetServerManager().ClaimIslandPvpRewards(
				(ClaimIslandPvpRewardsResponse response) =>
				{
					playerService.AddInventoryItemsToPlayerInventory(response.itemsAwarded);
					playerModelUpdatedSignal.Dispatch();

					showServerSyncPopupSignal.Dispatch(false);
					// The callback is invoked without a null check, so every caller must supply
					// one.
					parameters.callback();
				},
				(string httpError, ErrorResponse errResp) =>
				{
					showServerSyncPopupSignal.Dispatch(false);
					serverCommandFailedSignal.Dispatch(httpError, errResp);
				});
		}
	}

	public class CollectIslandRewardsSignal<T> : Signal<T>
	{}
}
