/*
 * Asks the server to reset a mission's attempt tickets and applies the result locally. Execute
 * shows the server sync popup. On success it hides the popup, sets inventory values from the
 * response, increments today's purchase count for the mission, dispatches the player model update
 * and runs the optional callback. On failure it hides the popup and logs the error without
 * changing any player state.
 */
using UnityEngine;
using System;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{		
    public class ResetAttemptTicketsParams
    {
        public string missionId;
        public Action callback;
    }

	public class ResetAttemptTicketsCommand : Command
	{
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public ResetAttemptTicketsParams parameters{ get; set; }
		[Inject] public IServerService serverService{ get; set; }
		[Inject] public jalvabex.prirovex.sharedcomponents.popupmanager.ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal{ get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal{ get; set; }

		public override void Execute()
		{ 
			showServerSyncPopupSignal.Dispatch(true);
			Debug.Log("ResetAttemptTicketsParams");
			serverService.GetServerManager().ResetMissionAttempts(parameters.missionId, (InventoryChangeResponse response) => {
				showServerSyncPopupSignal.Dispatch(false);
				playerService.SetInventoryItemValues(response.resultInventory);
				// ShowNeedMoreAttemptTickets passes this count to GetResetCost, so the next
				// offer's price is looked up with the raised count.
				playerService.IncreaseAttemptTicketAmountPurchasedToday(parameters.missionId);
				playerModelUpdatedSignal.Dispatch();
                if (parameters.callback != null) {
                    parameters.callback();
                }
			}, (string httpError, ErrorResponse errResp) => {
				showServerSyncPopupSignal.Dispatch(false);
				Debug.LogError(string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
			});
		}
	}
}
