/*
 * Fetches the island PvP activity log for a player registered for PvP. It feeds each returned
 * entry to the player service, then reports the outcome through a signal and optional callbacks
 * from the injected parameters.
 */
using strange.extensions.command.impl;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.chat.protocol;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class GetPvpActivityLogCommand : Command
    {
        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public PvpLogUpdatedSignal pvpLogUpdatedSignal { get; set; }

        // Parameters to this command:
        [Inject]
        public GetPvpActivityLogParams parameters { get; set; }

        public override void Execute ()
        {
            // Only get the log if the player is registered for PvP
            if (!playerService.IsPlayerRegisteredForIslandPvP())
            {
                return;
            }

            Debug.Log("GetPvpActivityLogCommand:Execute");
            serverService.GetServerManager().GetIslandPvpActivityLog((response) => {
                foreach(PvpActivityLogEntryInfo entry in response.entries)
                {
                    playerService.OnNewPvpLogEntry(entry);
                }

                // let caller know about succes
                pvpLogUpdatedSignal.Dispatch();
                if (parameters.successCallback != null)
                {
                    parameters.successCallback(response);
                }
            }, delegate(string httpError, ErrorResponse errorResponse) {
                if (parameters.failureCallback != null)
                {
                    parameters.failureCallback();
                }
            });
        }
    }
}
