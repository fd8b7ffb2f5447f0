/*
 * Buys a store item with an in-game currency. Execute first checks locally that the player holds
 * currencyQty of currencyName; if not, it fails without a request. Otherwise it shows the sync
 * popup and asks the server to buy the productID with that currency. On success, the server's
 * resulting inventory, the awarded cards and items, and the daily and lifetime purchase counts are
 * applied to PlayerService before the callbacks and signals fire. Every path hides the popup,
 * reports once and releases the command retained at the start.
 */
using System;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;



namespace jalvabex.prirovex.monocle
{
    public class PurchaseItemWithGameCurrencyParams
    {
        public StoreDefinitionInfo storeDefinitionInfo;
        public String currencyName;
        public int currencyQty;
        public Action<PurchaseResponse> callbackForSuccess;
        public Action<String> callbackForFail;
    }

    public class PurchaseItemWithGameCurrencyCommand : Command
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
        public PurchaseItemWithGameCurrencyParams commandParams { get; set; }

        [Inject]
        public IPlayerModel playerModel { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        public override void Execute()
        {
            Retain();

            // This is a local check only; the server can still reject the purchase, which goes to
            // the error handler below.
            if (playerService.HasInventoryItem(commandParams.currencyQty, commandParams.currencyName))
            {
                showServerSyncPopupSignal.Dispatch(true);
                serverService.GetServerManager().BuyItem(
                    commandParams.storeDefinitionInfo.productID,
                    commandParams.currencyName,
                    response =>
                    {
                        // Applies the server's resulting inventory; this command makes no local
                        // deduction of currencyQty.
                        this.playerService.SetInventoryItemValues(response.resultInventory);
                        this.playerService.AddCardsToPlayerInventory(response.cardsAwarded);
                        this.playerService.AddInventoryItemsToPlayerInventory(response.itemsAwarded);
                        this.playerService.IncreaseAmountPurchasedToday(commandParams.storeDefinitionInfo);
                        this.playerService.IncreaseNumberOfLifetimePurchases(commandParams.storeDefinitionInfo);

                        // The success callback is optional.
                        if (this.commandParams.callbackForSuccess != null)
                        {
                            commandParams.callbackForSuccess(response);
                        }

                        // Listeners of playerModelUpdatedSignal see the inventory already updated
                        // by the calls above.
                        this.playerModelUpdatedSignal.Dispatch();
                        showServerSyncPopupSignal.Dispatch(false);

                        // Tells ftueManagerService that a server action finished, after the popup
                        // is hidden.
                        ftueManagerService.ServerActionTriggered();

                        Release();
                    },
                    (String err, ErrorResponse errorResp) =>
                    {
                        showServerSyncPopupSignal.Dispatch(false);
                        // Reports the currency name, just as the insufficient-funds path below
                        // does, so both failures look the same to the caller.
                        this.commandParams.callbackForFail(commandParams.currencyName);
                        Release();
                    }
                );
            }
            else
            {
                // The popup was not shown on this path, but the hide is dispatched anyway.
                showServerSyncPopupSignal.Dispatch(false);
                this.commandParams.callbackForFail(commandParams.currencyName);
                Release();
            }
        }
    }

    public class PurchaseItemWithGameCurrencySignal<C> : strange.extensions.signal.impl.Signal<C> { }
}
