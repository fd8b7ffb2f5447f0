/*
 * Sends one player's guild join-request approval to the server and routes the result. On success
 * the returned guild goes into the player service, then the caller's success callback runs; on
 * failure the HTTP error and error response are rebroadcast on the shared failure signal.
 */
using System;
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class ApproveJoinRequestParams
    {
        public PlayerInfo playerInfo = null;
        public Action successCallback = null;
    }

    public class ApproveJoinRequestCommand : Command
    {
        [Inject]
        public ApproveJoinRequestParams approveJoinRequestParams{get;set;}

        [Inject]
        public PlayerService playerService{get;set;}

        [Inject]
        public IServerService serverService{get;set;}

        [Inject]
        public ServerCommandFailedSignal<string, ErrorResponse>     serverCommandFailedSignal{get;set;}

        public override void Execute()
        {
            // Both playerInfo and successCallback must be set before Execute runs; their fields
            // default to null and neither is checked here.
            serverService.GetServerManager().ApproveRequestToJoinGuild( approveJoinRequestParams.playerInfo.id,
                (UpdateGuildResponse response)=>
                {
                    // The guild is updated before the callback, so the caller already sees the new
                    // guild state.
                    playerService.UpdateGuildInfo( response.guild );
                    approveJoinRequestParams.successCallback();
                },
                (string httpError, ErrorResponse errResp)=>
                {
                    serverCommandFailedSignal.Dispatch(httpError, errResp);
                });
        }
    }  

    public class ApproveJoinRequestSignal<T> : Signal<T>{}
}
