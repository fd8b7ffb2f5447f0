/*
 * Drives the shipments store screen, a store view that sells shipment items and lets the player
 * buy a refresh of the shipments timer. Show records the caller's parameters and opens the store
 * for that shipment list. Buying goes in two steps: OnPurchaseItem checks the PvP tier and funds
 * and opens the confirm panel, which calls back into OnConfirmPurchaseOption to dispatch the
 * purchase command. The item and its callbacks are remembered until the command reports success or
 * failure. Refreshing the timer likewise checks funds, asks for confirmation in a two-choice
 * popup, dispatches a command and repopulates the stores on success.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;
using Vectrosity;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Carries the shipment store id to open and an optional callback that runs when the player
    /// leaves through the back or home button.
    /// </summary>
    public class ShipmentsViewParams : IViewParams
    {
        public string shipmentStoreID;
        public System.Action callback;

        public ShipmentsViewParams(string shipmentStoreIDIn, System.Action callbackIn)
        {
            this.shipmentStoreID = shipmentStoreIDIn;
            this.callback = callbackIn;
        }
    }

    /// <summary>
    /// Bundles services, the store definition, display strings for price and quantity, a currency
    /// id and the purchase and reward-click callbacks for a shipments organizer.
    /// </summary>
    public class ShipmentsOrgParams : IViewOrganizerParameter
    {
        public PlayerService playerService;
        public SharedLootService lootService;
        public CardDefinitionService cardDefinitionService;
        public TimeService timeService;
        public StoreDefinitionInfo storeInfo;
        public string price;
        public string quantity;
        public string currencyId;
        public System.Action<StoreItemDetailsOrgParams> OnPurchaseItem;
        public System.Action<StoreDefinitionInfo, CostOptionInfo> OnConfirmPurchaseOption;
        public System.Action<string> OnStoreRewardItemClicked;
    }

    public class ShipmentsView : BaseStoreView, IGameComponent<ShipmentsViewParams>, HideableGameComponent
    {
        // View components

        public ShipmentsContainerOrg storeOrg;

        // Confirms purchase from the pop-up

        public ConfirmInGamePurchaseOrg confirmPurchaseOrg;
        
        /// <summary>
        /// Set by OnConfirmPurchaseOption and read when the purchase command calls back; only one
        /// pending purchase is held, so a second confirmation before the first returns replaces
        /// these values.
        /// </summary>
        protected StoreDefinitionInfo lastPurchasedStoreDefinitionInfo;
        protected CostOptionInfo lastPurchasedCostOptionInfo;
        protected System.Action<StoreDefinitionInfo> lastPurchaseOnSuccessCallback;
        protected System.Action<StoreDefinitionInfo> lastPurchaseOnErrorCallback;

        /// <summary>
        /// Stays null until Show receives non-null params; OnConfirmPurchaseOption,
        /// OnPurchaseTimerRefresh and OnConfirmTimerRefresh read shipmentStoreID from it without a
        /// check, so they need Show to have run with params first.
        /// </summary>
        protected ShipmentsViewParams parameters;

        // Signals

        [Inject]
        public PurchaseShipmentItemSignal<PurchaseShipmentItemParams> CollectShipmentItemSignal
        {
            get;
            set;
        }

        [Inject]
        public RefreshShipmentsTimerCommandSignal<RefreshShipmentsTimerCommandParams> RefreshShipmentsTimerCommandSignal
        {
            get;
            set;
        }

        /// <summary>
        /// Not dispatched here; InitStores hands it to the store organizer.
        /// </summary>
        [Inject]
        public GetShipmentsSignal<GetShipmentsCommandParams> getShipmentsSignal
        {
            get;
            set;
        }

        [Inject]
        public PlayerRulesService playerRulesService
        {
            get;
            set;
        }

        [Inject]
        public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal
        {
            get;
            set;
        }

        /// <summary>
        /// Called by the mediator when the start signal fires; it is empty here, so subclasses
        /// supply any start-up work.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// With null params the view is still turned on and the tutorial trigger still fires, but
        /// the stored parameters and deep-link item keep their previous values.
        /// </summary>
        public void Show(ShipmentsViewParams p)
        {
            TurnOn();

            if (p != null)
            {
                this.parameters = p;
                this.deeplinkItem = this.parameters.shipmentStoreID;
                StoreDefinitionListInfo shippment = this.storeDefinitionService.GetShipments(this.parameters.shipmentStoreID);
                // The shipment list's additionalCurrencyToShow is passed along so the store can
                // show that extra currency next to gems and gold.
                this.ShowStore(false, null, this.deeplinkItem, shippment.additionalCurrencyToShow);
            }

            this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.ShipmentsViewEntered);
        }

        /// <summary>
        /// The caller's callback runs before the base navigation, when parameters were given.
        /// </summary>
        public override void OnNavBackButton()
        {
            if(this.parameters != null && this.parameters.callback != null)
            {
                this.parameters.callback();
            }
            base.OnNavBackButton();
        }

        /// <summary>
        /// Mirrors the back button: the caller's callback runs first, then the base navigation.
        /// </summary>
        public override void OnNavHomeButton()
        {
            if(this.parameters != null && this.parameters.callback != null)
            {
                this.parameters.callback();
            }
            base.OnNavHomeButton();
        }

        public override void HideAllPanels()
        {
            base.HideAllPanels();
            // The confirm panel belongs to this view, so it is hidden here as well as in
            // InitDialogs.
            this.confirmPurchaseOrg.gameObject.SetActive(false);
        }
        
        public override void ShowPurchaseResult(InAppPurchaseResponse response)
        {


        }

        public override void ShowPurchaseResult(PurchaseResponse pr)
        {

        }

        protected override void InitStores()
        {
            // Starts from the base parameters and adds the deep-link item, the timer-refresh
            // handler and the shipments signal before populating the organizer;
            // OnRefreshTimerSuccess calls this again to rebuild the list.
            StoresListOrgParams storesParams = this.GetStoreOrgParams();
            storesParams.deepLinkItemID = this.deeplinkItem;
            storesParams.OnPurchaseRefresh = this.OnPurchaseTimerRefresh;
            storesParams.GetShipmentsSignal = this.getShipmentsSignal;
            this.storeOrg.Populate(storesParams);
        }

        protected override void InitDialogs()
        {
            base.InitDialogs();
            this.confirmPurchaseOrg.gameObject.SetActive(false);
        }

        protected override void InitHUD()
        {
            base.InitHUD();
            // "Gem" and "Gold" are the same item ids that OnGemDetails and OnGoldDetails send to
            // the details popup.
            this.storeHUDOrg.UpdateCurrencyGroup(this.storeHUDOrg.gemsGroup, "Gem", true);
            this.storeHUDOrg.UpdateCurrencyGroup(this.storeHUDOrg.coinsGroup, "Gold", true);
        }
              
        void OnEnable()
        {
            Debug.Log("Shipment view activated");
        }

        #region Store-specific methods

        /// <summary>
        /// A tier requirement is checked before funds, and a failure there returns after showing a
        /// one-button popup. The tier number is appended to the localization key, so a required
        /// tier of 3 looks up "kLang_PvP.TierName3".
        /// </summary>
        protected override void OnPurchaseItem(StoreItemDetailsOrgParams p)
        {
            if (p.requiredPvPTier != null)
            {
                if (p.requiredPvPTier != null && this.playerService.GetPlayerIslandPvPTier() < p.requiredPvPTier)
                {
                    Panel1ChoiceInfo choiceInfo = new Panel1ChoiceInfo();
                    choiceInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    string nextTierName = LocalizationManager.GetInstance().GetString("kLang_PvP.TierName" + p.requiredPvPTier);
                    choiceInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Store.RequiredPvpTier", new List<string>() { nextTierName });
                    choiceInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Store.PurchasedFailed");
                    this.showPopup1Signal.Dispatch(choiceInfo);
                    return;
                }
            }

            // The funds check uses the item's first cost option as defined, not the option picked
            // by today's purchase count.
            string currencyUsed = p.storeInfo.costOptions[0].currency;
            int quantity = p.storeInfo.costOptions[0].quantity;

            if (!this.CanPurchase(quantity, currencyUsed))
            {
                this.ShowNotEnoughCurrencyPopup(quantity, currencyUsed);
            }
            else
            {
                // The panel is activated before Populate. It gets OnConfirmPurchaseOption as its
                // purchase action along with the item's own success and failure callbacks.
                this.confirmPurchaseOrg.gameObject.SetActive(true);
                ConfirmInGamePurchaseOrgParams purchaseParams = new ConfirmInGamePurchaseOrgParams();
                purchaseParams.assetsMgrService = this.assetsMgtService;
                purchaseParams.equipmentRulesService = this.equipmentRulesService;
                purchaseParams.cardRulesService = this.cardRulesService;
                purchaseParams.cardDefinitionService = this.cardDefinitionService;
                purchaseParams.lootService = this.lootService;
                purchaseParams.playerService = this.playerService;
                purchaseParams.OnStoreRewardItemClicked = this.OnStoreRewardItemClicked;
                purchaseParams.storeDefinitionInfo = p.storeInfo;
                purchaseParams.storePurchasingService = this.storePurchasingService;
                purchaseParams.OnPurchaseItem = this.OnConfirmPurchaseOption;
                purchaseParams.onPurchaseError = p.OnPurchaseFailed;
                purchaseParams.onPurchaseSuccess = p.OnPurchaseSuccess;
                confirmPurchaseOrg.Populate(purchaseParams);
            }
        }

        /// <summary>
        /// The cost option is chosen by how many times the item was bought today, and the first
        /// entry of that list is used, so the list must hold at least one option. The purchase is
        /// sent with the shipment list's id, not the item's, and the command reports back through
        /// the two game-currency handlers below.
        /// </summary>
        public void OnConfirmPurchaseOption(StoreDefinitionInfo sdi, System.Action<StoreDefinitionInfo> onSuccess, System.Action<StoreDefinitionInfo> onError)
        {
            int timesPurchasedToday = this.playerService.GetAmountPurchasedToday(sdi);
            List<CostOptionInfo> purchaseOption = sdi.GetCostOptions(timesPurchasedToday);
            StoreDefinitionListInfo storeDef = this.storeDefinitionService.GetShipments(this.parameters.shipmentStoreID);

            this.lastPurchasedStoreDefinitionInfo = sdi;
            this.lastPurchasedCostOptionInfo = purchaseOption[0];

            this.lastPurchaseOnSuccessCallback = onSuccess;
            this.lastPurchaseOnErrorCallback = onError;

            PurchaseShipmentItemParams purchaseItemParams = new PurchaseShipmentItemParams();
            purchaseItemParams.storeDefinitionInfo = sdi;
            purchaseItemParams.currencyName = purchaseOption[0].currency;
            purchaseItemParams.currencyQty = purchaseOption[0].quantity;
            purchaseItemParams.storeID = storeDef.id;
            purchaseItemParams.callbackForSuccess = this.OnPurchaseWithGameCurrencySuccess;
            purchaseItemParams.callbackForFail = this.OnPurchaseWithGameCurrencyFailed;
            this.CollectShipmentItemSignal.Dispatch(purchaseItemParams);
        }

        /// <summary>
        /// The refresh price depends on how many shipments were bought today, taken from the first
        /// returned option. The player confirms through the second choice of the popup, which leads
        /// to OnConfirmTimerRefresh.
        /// </summary>
        public void OnPurchaseTimerRefresh()
        {
            StoreDefinitionListInfo storeDef = this.storeDefinitionService.GetShipments(this.parameters.shipmentStoreID);
            int timesPurchasedToday = this.playerService.GetShipmentAmountPurchasedToday(storeDef);
            List<CostOptionInfo> purchaseOption = storeDef.GetResfreshCostOptions(timesPurchasedToday);

            string currencyUsed = purchaseOption[0].currency;
            int quantity = purchaseOption[0].quantity;

            if (!this.CanPurchase(quantity, currencyUsed))
            {
                this.ShowNotEnoughCurrencyPopup(quantity, currencyUsed);
            }
            else
            {
                Panel2ChoiceInfo panel2ChoiceInfo = new Panel2ChoiceInfo();
                panel2ChoiceInfo.titleText = LocalizationManager.GetInstance().GetString(storeDef.listName);
                panel2ChoiceInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Store.ConfirmRefreshTimerPurchase");
                panel2ChoiceInfo.option2ButtonCallback = this.OnConfirmTimerRefresh;
                panel2ChoiceInfo.option2ButtonCost = purchaseOption[0];
                this.showPopup2Signal.Dispatch(panel2ChoiceInfo);
            }
        }

        /// <summary>
        /// The base handling runs first, then the success callback saved by OnConfirmPurchaseOption
        /// is given the item that was bought.
        /// </summary>
        public override void OnPurchaseWithGameCurrencySuccess(PurchaseResponse pr)
        {
            base.OnPurchaseWithGameCurrencySuccess(pr);

            if (this.lastPurchaseOnSuccessCallback != null)
            {
                this.lastPurchaseOnSuccessCallback(this.lastPurchasedStoreDefinitionInfo);
            }
        }

        /// <summary>
        /// Also reached from OnRefreshTimerFailed, so a failed refresh runs the same base handling
        /// and calls any error callback still stored from the last item purchase.
        /// </summary>
        public override void OnPurchaseWithGameCurrencyFailed(string currencyId)
        {
            base.OnPurchaseWithGameCurrencyFailed(currencyId);

            if (this.lastPurchaseOnErrorCallback != null)
            {
                this.lastPurchaseOnErrorCallback(this.lastPurchasedStoreDefinitionInfo);
            }
        }

        #endregion
        
        #region User Controls

        public void OnGoldDetails()
        {
            ShowInventoryItemDetailsParams parameters = new ShowInventoryItemDetailsParams();
            parameters.itemId = "Gold";
            this.showInventoryItemDetailsPopupViewSignal.Dispatch(parameters);
        }

        public void OnGemDetails()
        {
            ShowInventoryItemDetailsParams parameters = new ShowInventoryItemDetailsParams();
            parameters.itemId = "Gem";
            this.showInventoryItemDetailsPopupViewSignal.Dispatch(parameters);
        }

        /// <summary>
        /// Unlike the gold and gem handlers, the item id is not fixed; it comes from the inherited
        /// additionalCurrencyToShow.
        /// </summary>
        public void OnShipmentCurrencyDetails()
        {
            ShowInventoryItemDetailsParams parameters = new ShowInventoryItemDetailsParams();
            parameters.itemId = this.additionalCurrencyToShow;
            this.showInventoryItemDetailsPopupViewSignal.Dispatch(parameters);
        }

        /// <summary>
        /// Ignored during the mandatory tutorial phase; otherwise the view switches to the
        /// "gemStore" store.
        /// </summary>
        public void OnGetMoreGems()
        {
            if (this.ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }
            GoToStore("gemStore");
        }

        /// <summary>
        /// Ignored during the mandatory tutorial phase; gold is bought through a quick-purchase
        /// popup for the product id that game rules supply, not by changing store.
        /// </summary>
        public void OnGetMoreGold()
        {
            if (this.ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }
            QuickPurchasePopupViewParams quickPurchaseParams = new QuickPurchasePopupViewParams();
            quickPurchaseParams.productID = this.gameRulesService.GetGoldStoreProductID();
            this.showQuickPurchasePopupViewSignal.Dispatch(quickPurchaseParams);
        }
        
        /// <summary>
        /// Runs only from the refresh popup's second choice, after OnPurchaseTimerRefresh has
        /// already checked funds.
        /// </summary>
        public void OnConfirmTimerRefresh()
        {
            StoreDefinitionListInfo storeDef = this.storeDefinitionService.GetShipments(this.parameters.shipmentStoreID);
            RefreshShipmentsTimerCommandParams refreshParams = new RefreshShipmentsTimerCommandParams();
            refreshParams.successCallback = this.OnRefreshTimerSuccess;
            refreshParams.failCallback = this.OnRefreshTimerFailed;
            refreshParams.storeID = storeDef.id;
            this.RefreshShipmentsTimerCommandSignal.Dispatch(refreshParams);
        }

        /// <summary>
        /// Rebuilds the store list so items from the refreshed timer appear.
        /// </summary>
        protected void OnRefreshTimerSuccess()
        {
            this.InitStores();
        }

        protected void OnRefreshTimerFailed(string currencyId)
        {
            this.OnPurchaseWithGameCurrencyFailed(currencyId);
        }

        #endregion
    }
}
