/*
 * Rejects a player's request to join the current guild and reports the outcome through callbacks,
 * with no sync indicator or popup. On success, the cached guild is replaced by the server's copy
 * before successCallback runs. On failure, the whole ErrorResponse goes to errorCallback, so the
 * caller decides how to present it.
 */
using System;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Both callbacks are invoked directly, so each must be non-null. playerInfo supplies the
    /// requester's id.
    /// </summary>
    public class DenyJoinRequestParams
    {
        public PlayerInfo playerInfo;
        public Action successCallback;
        public Action<ErrorResponse> errorCallback;
    }

    public class DenyJoinRequestSignal<T> : Signal<T>
    {
    }

    public class DenyJoinRequestCommand : Command
    {
        [Inject]
        public DenyJoinRequestParams parameters { get; set; }
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public IServerService serverService { get; set; }

        public override void Execute()
        {
            serverService.GetServerManager()
                .RejectRequestToJoinGuild(parameters.playerInfo.id, delegate (UpdateGuildResponse response)
                    {
                        playerService.UpdateGuildInfo(response.guild);
                        parameters.successCallback();
                    },
                    delegate (String httpError, ErrorResponse errorResponse)
                    {
                        parameters.errorCallback(errorResponse);
                    });
        }
    }
}
