/*
 * Pays to refresh a shipment store's contents. Execute retains the command and shows the sync
 * popup, then looks up the store; an unknown id fails at once with a null currency. Otherwise the
 * server is asked to refresh, using the store id, the currency of the first refresh cost and the
 * cached store version. On success, the server's inventory, a daily shipment purchase count and
 * the new store contents are applied before the callbacks and signals run. Every path hides the
 * popup and releases the command.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class RefreshShipmentsTimerCommandParams
    {
        public Action successCallback;
        public Action<String> failCallback;
        
        public string storeID;
    }

    public class RefreshShipmentsTimerCommand : Command
    {
        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public RefreshShipmentsTimerCommandParams commandParams { get; set; }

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

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
       
        public override void Execute()
        {
            Retain();

            showServerSyncPopupSignal.Dispatch(true);
            var storeId = commandParams.storeID;

            StoreDefinitionListInfo listDefinition = storeDefinitionService.GetShipments(storeId);
            if (listDefinition != null)
            {
                serverService.GetServerManager().RefreshShipmentStore(listDefinition.id,
                                                                  listDefinition.refreshCost[0].currency,
                                                                  listDefinition.GetStoreVersion(),
                                                                  (RefreshShipmentStoreResponse v) =>
                                                                               {
                                                                                   playerService.SetInventoryItemValues(v.resultInventory);
                                                                                   // Raises the daily count using listDefinition, the
                                                                                   // store as it was before the refresh.
                                                                                   playerService.IncreaseShipmentAmountPurchasedToday(listDefinition);
                                                                                   // The cached store is replaced with the server's new
                                                                                   // contents before the caller's callback runs.
                                                                                   storeDefinitionService.UpdateShipmentsStore(v.newStore);
                                                                                   commandParams.successCallback();
                                                                                   // The player model signal follows the caller's
                                                                                   // callback, and the popup hides last, just before
                                                                                   // Release.
                                                                                   playerModelUpdatedSignal.Dispatch();
                                                                                   showServerSyncPopupSignal.Dispatch(false);
                                                                                   Release();
                                                                               },
                                                                  (string err, ErrorResponse errorResp) => {
                                                                      showServerSyncPopupSignal.Dispatch(false);
                                                                      // Reports the refresh currency; the unknown-store
                                                                      // path below reports null instead, so callers must
                                                                      // handle both.
                                                                      commandParams.failCallback(listDefinition.refreshCost[0].currency);
                                                                      Release();
                                                                  }
                                                                  );
            } else 
            {
                showServerSyncPopupSignal.Dispatch(false);
                commandParams.failCallback(null);
                Release();
            }
        }
    }

    public class RefreshShipmentsTimerCommandSignal<T> : strange.extensions.signal.impl.Signal<T> {}
}
