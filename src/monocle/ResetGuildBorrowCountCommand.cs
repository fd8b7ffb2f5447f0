/*
 * Asks the server to reset the guildmate borrow count, paying with the given currency type, and
 * shows a sync popup while the request runs. On success the player's inventory is replaced from
 * the response, the player-model-updated signal fires, and the optional success callback runs.
 * Three known error codes are passed to the optional failure callback. Any other failure,
 * including one with no error response, is only logged, and neither callback runs.
 */
using System;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Injected into the command; both callbacks are optional and are checked for null before use.
    /// </summary>
    public class ResetGuildBorrowCountParams
    {
        /// <summary>
        /// Payment currency for the reset, passed unchanged to ResetBorrowCards.
        /// </summary>
        public string currencyType;
        public Action successCallback;
        public Action<string> failureCallback;
    }

    public class ResetGuildBorrowCountCommand : Command
    {
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public ResetGuildBorrowCountParams commandParams { get; set; }
        [Inject]
        public IServerService serverService { get; set; }
        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        public override void Execute()
        {
            // Shown before the request and hidden first in both handlers, so it closes on success
            // and on failure.
            showServerSyncPopupSignal.Dispatch(true);
            Debug.Log("ResetGuildBorrowCountCommand");
            serverService.GetServerManager().ResetBorrowCards(BorrowCardType.GUILDMATE, commandParams.currencyType,
                delegate (InventoryChangeResponse response)
                {
                    showServerSyncPopupSignal.Dispatch(false);
                    // The inventory is applied before the signal so that listeners read the new
                    // values.
                    playerService.SetInventoryItemValues(response.resultInventory);


                    playerModelUpdatedSignal.Dispatch();

                    if (commandParams.successCallback != null)
                    {
                        commandParams.successCallback();
                    }
                },
                delegate (string httpError, ErrorResponse errorResponse)
                {
                    showServerSyncPopupSignal.Dispatch(false);
                    // A null errorResponse skips the code check and goes to the log branch, so the
                    // failure callback is not called.
                    if (errorResponse != null &&
                        (errorResponse.err.Equals("ERR_NO_GUILD") ||
                        errorResponse.err.Equals("ERR_NO_GUILDMATE") ||
                        errorResponse.err.Equals("ERR_BORROW_OPTIONS_AVAILABLE")))
                    {
                        if (commandParams.failureCallback != null)
                        {
                            commandParams.failureCallback(errorResponse.err);
                        }
                    }
                    else
                    {
                        Debug.LogError(string.Format("Http Error: {0}, ErrResp: {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err));
                    }
                });
        }
    }
}
