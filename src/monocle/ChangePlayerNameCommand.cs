/*
 * Runs when the name-change signal is dispatched. It shows the server sync popup and asks the
 * server to rename the player. On success it updates the local player model, passes the new name
 * to the caller's success callback and then announces that the player model changed. On failure it
 * only calls the caller's error callback.
 */
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using System;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class ChangePlayerNameParams
    {
        public string newName;
        public Action<string> successCallback;
        public Action errorCallback;
    }

    public class ChangePlayerNameCommand : Command
    {
        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public ChangePlayerNameParams parameters { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        public override void Execute()
        {
            showServerSyncPopupSignal.Dispatch(true);

            serverService.GetServerManager().UpdatePlayerName(parameters.newName,
                () => {
                    // The local model is updated before the success callback runs, so a handler
                    // that reads the name back from the player service, as the details popup does,
                    // sees the new value.
                    playerService.UpdatePlayerName(parameters.newName);
                    parameters.successCallback(parameters.newName);
                    playerModelUpdatedSignal.Dispatch();

                },
                (httpError, errorResponse)=> { 
                    parameters.errorCallback();
                });
        }
    }

    public class ChangePlayerNameSignal<T> : Signal<T> { }
}
