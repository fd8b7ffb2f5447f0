/*
 * Command that asks the server to auto-complete a mission a given number of times and merges the
 * result into the player's state. It shows the server sync popup, sends the request, and hides the
 * popup in either callback. On success it sets inventory values, adds the rewards and unlocked
 * cards, calls the optional callback, and then signals a player model update. Failures go to the
 * server command failed signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class SimulateMissionCommand : Command
    {
        [Inject]
        public SimulateMissionParams commandParams { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public CampaignsService campaignService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        [Inject]
        public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }

        public override void Execute()
        {
            Debug.Log("SimulateMissionCommand:Execute");

            showServerSyncPopupSignal.Dispatch(true);

            // A null or empty id throws before any request is sent.
            if (string.IsNullOrEmpty(commandParams.missionDefID))
            {
                throw new Exception("Invalid mission key ! " + commandParams.missionDefID);
            }

            serverService.GetServerManager().AutoCompleteMission(commandParams.missionDefID, commandParams.timesToSim,
                r =>
                {
                    showServerSyncPopupSignal.Dispatch(false);

                    playerService.SetInventoryItemValues(r.resultInventory);

                    Debug.Log("Mission simmed: " + commandParams.missionDefID);
                    // Add reward items to inventory
                    List<InventoryInfo> rewards = new List<InventoryInfo>(r.inventoryRewards.Where(p => !r.resultInventory.Any(l => p.itemName == l.itemName)));
                    playerService.AddInventoryItemsToPlayerInventory(rewards);

                    // Add unlocked characters to player inventory
                    playerService.AddCardsToPlayerInventory(r.unlockedCards);

                    if (commandParams.callback != null)
                    {
                        commandParams.callback.Invoke(r);
                    }
                    // Dispatched after the callback, so listeners run once the callback has seen
                    // the updated player service.
                    playerModelUpdatedSignal.Dispatch();
                }, (httpError, errResp) =>
                {
                    showServerSyncPopupSignal.Dispatch(false);
                    serverCommandFailedSignal.Dispatch(httpError, errResp);
                }
            );
        }
    }

    /// <summary>
    /// Generic signal with one payload of type T.
    /// </summary>
    public class SimulateMissionSignal<T> : Signal<T>
    {
    }
}
