/*
 * Fetches every shipment store from the server, writes each one into StoreDefinitionService, and
 * then runs the caller's success callback. A server error is forwarded to
 * serverCommandFailedSignal, and the success callback is not called.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class GetAllShipmentsParams
	{
		public Action successCallback;
	}

    public class GetAllShipmentsCommand : Command
	{
		[Inject]
		public PlayerService playerService{get;set;}

		[Inject]
		public GetAllShipmentsParams parameters{get;set;}

		[Inject]
		public StoreDefinitionService storeDefinitionService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }

        public override void Execute ()
		{
			serverService.GetServerManager().GetShipmentStores(
                (GetShipmentStoresResponse response) =>
                {
                    // A null store map skips the updates but still counts as success.
                    if (response.stores != null)
                    {
                        foreach (KeyValuePair<string, ShipmentStoreInfo> store in response.stores)
                        {
                            this.storeDefinitionService.UpdateShipmentsStore(store.Value);
                        }
                    }

                    // Runs after all store updates, so the callback sees the refreshed
                    // definitions; a null successCallback throws here.
                    parameters.successCallback();
                },
                (string httpError, ErrorResponse errResp) =>
                {
                    this.serverCommandFailedSignal.Dispatch(httpError, errResp);
                });
        }
	}

	public class GetAllShipmentsSignal<T> : strange.extensions.signal.impl.Signal<T>{}

}
