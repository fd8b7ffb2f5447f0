/*
 * Refreshes one shipment store by id. Retain keeps the command alive across the asynchronous
 * request, and every path ends in one callback followed by Release. An unknown store id fails at
 * once without contacting the server. On success, the store is updated in StoreDefinitionService
 * before successCallback receives the definition found at the start.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class GetShipmentsCommandParams
	{
        public Action<StoreDefinitionListInfo> successCallback;
		public Action failCallback;
        
        public string storeID;
	}

	public class GetShipmentsCommand : Command
	{
        [Inject]
        public PlayerService playerService { get; set; }

		[Inject]
		public GetShipmentsCommandParams commandParams{ get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public StoreDefinitionService storeDefinitionService { get; set; }

        [Inject]
        public IPlayerModel playerModel { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        public override void Execute ()
		{
            Retain();

            // Null here means the id is not a known shipment store.
            StoreDefinitionListInfo listDefinition = storeDefinitionService.GetShipments(commandParams.storeID);
            if (listDefinition != null)
            {
                serverService.GetServerManager().GetShipmentStore(commandParams.storeID,
                    (GetShipmentStoreResponse v) =>
                    {
                        storeDefinitionService.UpdateShipmentsStore(v.store);
                        // Receives the object looked up before the request, after
                        // UpdateShipmentsStore has already run.
                        commandParams.successCallback(listDefinition);
                        Release();
                    },
                    (string httpError, ErrorResponse errResponse) =>
                    {
                        // On a server error the fail callback runs and the command is released.
                        Debug.LogWarningFormat("Getting shipments failed {0} {1} {2}", httpError, errResponse.code, errResponse.message);
                        commandParams.failCallback();
                        Release();
                    });
            }
            else
            {
                // No request is made, so the failure is reported synchronously inside Execute.
                commandParams.failCallback();
                Release();
            }
		}
	}

	public class GetShipmentsSignal<T> : strange.extensions.signal.impl.Signal<T>{}
}
