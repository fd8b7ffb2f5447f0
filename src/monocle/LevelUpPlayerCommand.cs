/*
 * Requests a player level-up from the server, but only while the current level is below the rules'
 * maximum. The sync popup is shown during the request. On success the popup is hidden, the player
 * model is filled from the response, listeners are notified, and the level-up popup opens with the
 * injected close callback. On failure the popup is hidden and the error logged; at maximum level
 * the command does nothing.
 */
using System;
using UnityEngine;

using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class LevelUpPlayerCommand : Command
    {
        /// <summary>
        /// Forwarded to the level-up popup only on success; this command does not pass it on at max
        /// level or on error.
        /// </summary>
        [Inject]
        public Action popupClosedCallback { get; set; }

        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.IServerService serverService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }
        [Inject]
        public PlayerRulesService playerRulesService { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
        [Inject]
        public ShowPlayerLevelUpPopupViewSignal<LevelUpResponse, Action> showPlayerLevelUpPopupViewSignal { get; set; }
        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.IAnalyticsService analyticsService { get; set; }

        public override void Execute()
        {
            Debug.Log("LevelUpPlayerCommand:Execute");

            int oldLevel = playerService.GetPlayerLevel();
            // Strict less-than: with a maximum of 30, level 29 sends a request and level 30 does
            // nothing.
            if (oldLevel < playerRulesService.GetMaxPlayerLevel())
            {
                showServerSyncPopupSignal.Dispatch(true);
                serverService.GetServerManager().LevelUpPlayer(
                    (LevelUpResponse resp) =>
                    {
                        showServerSyncPopupSignal.Dispatch(false);

                        // The model is refreshed and listeners notified before the popup is shown.
                        playerService.PopulateFromLevelUpResponse(resp);
                        playerModelUpdatedSignal.Dispatch();

                        showPlayerLevelUpPopupViewSignal.Dispatch(resp, popupClosedCallback);
                    },
                    (httpError, errResp) =>
                    {
                        showServerSyncPopupSignal.Dispatch(false);
                        Debug.LogError(string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
                    }
                );
            }
        }
    }
}
