/*
 * Buys a reset of the daily PvP attempts from the server while the sync popup is shown. On
 * success, the player's inventory values are replaced with the server's result and the day's reset
 * purchase count goes up by one. The player model update is then broadcast before the optional
 * success callback. On failure, the popup is hidden and the optional failure callback receives the
 * server error code, or null. A warning is logged.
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
    public class ResetPvPAttemptsParams
    {
        public Action successCallback;
        /// <summary>
        /// Receives the server error code, or null when the failure came with no error response.
        /// </summary>
        public Action<string> failedCallback;
    }

    public class ResetPvPAttemptsCommand : Command
    {
        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public ResetPvPAttemptsParams commandParams { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        public override void Execute()
        {
            showServerSyncPopupSignal.Dispatch(true);
            Debug.Log("ResetPvPAttemptsParams");
            serverService.GetServerManager().ResetPvPAttempts(
            (InventoryChangeResponse response) =>
            {
                // The popup is hidden first, so it is already down before the inventory and
                // callbacks run.
                showServerSyncPopupSignal.Dispatch(false);
                playerService.SetInventoryItemValues(response.resultInventory);
                // Counted only after the server confirms, so a failed request leaves the daily
                // count unchanged.
                playerService.IncreasePvPDailyResetAmountPurchasedToday();
                playerModelUpdatedSignal.Dispatch();

                if (commandParams.successCallback != null)
                {
                    commandParams.successCallback();
                }
            },
            (string httpError, ErrorResponse errResp) =>
            {
                showServerSyncPopupSignal.Dispatch(false);
                if (commandParams.failedCallback != null)
                {
                    commandParams.failedCallback(errResp == null ? null : errResp.err);
                }
                Debug.LogWarning(string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
            });
        }
    }

    public class ResetPvPAttemptsSignal<T> : Signal<T>
	{}
}
