/*
 * Buys an item from a specific shipment store with an in-game currency. It follows the same steps
 * as a regular currency purchase (retain, local balance check, sync popup, server call, release),
 * but sends storeID along with the product and the currency. On success it applies the server's
 * inventory, cards and items and marks the cached item as purchased; it does not update daily or
 * lifetime purchase counts. All paths hide the popup, call one callback and release.
 */
using System;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class PurchaseShipmentItemParams
    {
        public string storeID;
        public StoreDefinitionInfo storeDefinitionInfo;
        public String currencyName;
        public int currencyQty;
        public Action<PurchaseResponse> callbackForSuccess;
        public Action<String> callbackForFail;
    }

    public class PurchaseShipmentItemCommand : Command
    {
        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public StoreDefinitionService storeDefinitionService { get; set; }

        [Inject]
        public PurchaseShipmentItemParams commandParams { get; set; }

        [Inject]
        public IPlayerModel playerModel { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        public override void Execute()
        {
            Retain();
            // Without enough currency locally, no request is sent and the fail path runs at once.
            if (playerService.HasInventoryItem(commandParams.currencyQty, commandParams.currencyName))
            {
                showServerSyncPopupSignal.Dispatch(true);
                serverService.GetServerManager().BuyShipmentStoreItem(
                    commandParams.storeID,
                   commandParams.storeDefinitionInfo.productID,
                    commandParams.currencyName,
                    response =>
                    {

                        this.playerService.SetInventoryItemValues(response.resultInventory);
                        this.playerService.AddCardsToPlayerInventory(response.cardsAwarded);
                        this.playerService.AddInventoryItemsToPlayerInventory(response.itemsAwarded);

                        // The purchased flag is set only inside this null check, so without a
                        // success callback the cached StoreDefinitionInfo stays unmarked.
                        if (this.commandParams.callbackForSuccess != null)
                        {
                            // Set value to already bought - present in cache
                            commandParams.storeDefinitionInfo.isAlreadyPurchased = true;
                            commandParams.callbackForSuccess(response);
                        }

                        // Dispatched after the inventory and the purchased flag have changed, so
                        // listeners see both.
                        this.playerModelUpdatedSignal.Dispatch();
                        showServerSyncPopupSignal.Dispatch(false);

                        Release();
                    },
                    (String err, ErrorResponse errorResp) =>
                    {
                        showServerSyncPopupSignal.Dispatch(false);
                        // Server errors and insufficient local funds are reported the same way,
                        // with the currency name.
                        this.commandParams.callbackForFail(commandParams.currencyName);
                        Release();
                    }
                );
            }
            else
            {
                showServerSyncPopupSignal.Dispatch(false);
                this.commandParams.callbackForFail(commandParams.currencyName);
                Release();
            }
        }
    }

    public class PurchaseShipmentItemSignal<C> : strange.extensions.signal.impl.Signal<C> { }
}
