/*
 * Buys a faster regeneration of PvP attempts from the server while the sync popup is shown. On
 * success, the player's inventory values are replaced with the server's result and the day's hurry
 * purchase count goes up by one. The player model update is then broadcast, and the optional
 * success callback runs last. On failure, the popup is hidden and the optional failure callback
 * receives the server error code. A warning is logged.
 */
using System;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class HurryPvPTicketParams
	{
        public Action successCallback;
        public Action<string> failedCallback;
	}

	public class HurryPvPTicketCommand : Command 
	{
		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public HurryPvPTicketParams commandParams { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			Debug.Log("HurryPvPTicketCommand");
			serverService.GetServerManager().HurryPvPAttemptRegeneration(
			(InventoryChangeResponse response) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
				playerService.SetInventoryItemValues(response.resultInventory);
				// The count rises only after the server confirms, so a failed request leaves it
				// unchanged.
				playerService.IncreasePvPHurryAmountPurchasedToday();
	            playerModelUpdatedSignal.Dispatch();

	            if(commandParams.successCallback != null)
	            {
	                commandParams.successCallback();
	            }
			},
			(string httpError, ErrorResponse errResp) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
                if(commandParams.failedCallback != null)
                {
                    // Null is passed when the failure came with no error response, so callers must
                    // handle a null code.
                    commandParams.failedCallback(errResp == null ? null : errResp.err);
                }
				Debug.LogWarning(string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
			});
		}
	}

	public class HurryPvPTicketSignal<T> : Signal<T>
	{}
}
