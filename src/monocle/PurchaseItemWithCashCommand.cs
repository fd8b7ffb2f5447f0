/*
 * Buys a store item with real money through StorePurchasingService. Execute retains the command
 * and shows the server-sync popup; the purchase service then calls back into OnPurchaseSuccess or
 * OnPurchaseFail. Each of these hands the result to the caller's callback, hides the popup and
 * releases the command. Only a success raises the player's lifetime purchase count.
 */
using System;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using strange.extensions.signal.impl;
using UnityEngine.Purchasing;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class PurchaseItemWithCashParams
	{
        public StoreDefinitionInfo storeDefinitionInfo;
        public Action<PurchaseResponse> callbackForGemSuccess;
        public Action<InAppPurchaseResponse> callbackForCashSuccess;
        public Action<UnityEngine.Purchasing.Product, UnityEngine.Purchasing.PurchaseFailureReason> callbackForPurchaseWithCashFail;
        public Action callbackForPurchaseWithGemsFail;
	}

	public class PurchaseItemWithCashCommand : Command
	{
        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
		public PurchaseItemWithCashParams commandParams{get;set;}

        [Inject]
        public StorePurchasingService storePurchasingService { get; set; }

        [Inject]
        public StoreDefinitionService storeDefinitionService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        public override void Execute()
        {
            // Retain keeps the command alive until one of the two purchase callbacks calls
            // Release.
            Retain();

            showServerSyncPopupSignal.Dispatch(true);
            this.storePurchasingService.PurchaseItem(commandParams.storeDefinitionInfo.productID, OnPurchaseSuccess, OnPurchaseFail);

        }

        public void OnPurchaseSuccess(InAppPurchaseResponse response)
        {
            // The caller's callback runs before the lifetime count is raised and before the popup
            // hides.
            commandParams.callbackForCashSuccess(response);
            this.playerService.IncreaseNumberOfLifetimePurchases(commandParams.storeDefinitionInfo);
            showServerSyncPopupSignal.Dispatch(false);
            Release();
        }

        public void OnPurchaseFail(Product product, PurchaseFailureReason reason)
        {
            // Logs the product id and the reason, then passes both unchanged to the caller.
            Debug.LogWarning("OnPurchaseFail:" + product.definition.id + " Reason:" + reason);

            commandParams.callbackForPurchaseWithCashFail(product, reason);
            showServerSyncPopupSignal.Dispatch(false);
            Release();
        }
	}

	public class PurchaseItemWithCashSignal<T> : strange.extensions.signal.impl.Signal<T>{}
}
