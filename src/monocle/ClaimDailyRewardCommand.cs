/*
 * Asks the server to claim the daily rewards. On success it adds the awarded cards and items to
 * the player, updates the daily-reward state, announces the model change and then runs the
 * caller's callback. On failure it passes the HTTP error and error response on through the
 * failed-command signal.
 */
using System;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.command.impl;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using ErrorResponse = jalvabex.prirovex.monocle.server.Requests.ErrorResponse;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Payload of the claim signal. Its callback runs only after a successful claim, once the
    /// player model has been updated.
    /// </summary>
    public class ClaimDailyRewardParams
    {
        public Action callback;
    }

    public class ClaimDailyRewardCommand : Command
    {
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public ClaimDailyRewardParams parameters { get; set; }
        [Inject]
        public IServerService serverService { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
        [Inject]
        public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }

        public override void Execute()
        {
            Debug.Log("ClaimDailyRewardCommand:Execute");
            serverService.GetServerManager().ClaimDailyRewards( (response ) => {
                playerService.AddCardsToPlayerInventory(response.cardsAwarded);
                playerService.AddInventoryItemsToPlayerInventory(response.itemsAwarded);
                playerService.UpdateDailyRewards(response);
                playerModelUpdatedSignal.Dispatch();
                // Runs last, so the caller already sees the new inventory. A null callback would
                // throw here, after the model has changed.
                parameters.callback();
            }, (httpError,errResp) => {
                serverCommandFailedSignal.Dispatch(httpError,errResp);
            } );
        }
    }
    
    public class ClaimDailyRewardSignal<T> : strange.extensions.signal.impl.Signal<T>  {}

    public class ShowDailyRewardsPopupViewSignal : strange.extensions.signal.impl.Signal {}
}
