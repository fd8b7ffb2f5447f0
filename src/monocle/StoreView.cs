/*
 * Drives the in-game store screen. It switches between the store list and a pack-details panel,
 * sends purchases either to real-money purchase or to in-game-currency purchase, and shows the
 * outcome in a reward room. Each currency or real-money purchase started from a cost option
 * records the chosen store definition and cost option in two fields, which the buy-again check,
 * the buy-again action and the reward room's callback read later. Several entry points ask the
 * FTUE manager which element is highlighted and return early on a mismatch. The rewarded-video
 * path holds back a currency purchase until the ad's shown event arrives.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle {
	/// <summary>
	/// Arguments for Show; Show blanks deeplinkItem after using it, so showing again with the same
	/// instance won't reopen the deep-linked item.
	/// </summary>
	public class StoreViewParams : IViewParams{
		public bool showCardPacks;
		public System.Action callback;
		public string deeplinkItem;
		public StoreViewParams(bool showCardPacksIn, System.Action callbackIn, string deeplinkItemIn)
		{
			showCardPacks = showCardPacksIn;
			callback = callbackIn;
			deeplinkItem = deeplinkItemIn;
		}
	}

	/// <summary>
	/// Bundle handed to item and pack-detail panels; ShowPackDetails overwrites its card
	/// definition, loot and time services and two of its callbacks before passing it to the details
	/// panel.
	/// </summary>
	public class StoreItemDetailsOrgParams: IViewOrganizerParameter{
		public MonocleAssetsManagementService assetsMgtService;
		public PlayerService playerService;
		public StorePurchasingService storePurchasingService;
		public CardRulesService cardRulesService;
		public EquipmentRulesService equipmentRulesService;
		public SharedLootService lootService;
		public CardDefinitionService cardDefinitionService;
		public TimeService timeService;
		public StoreDefinitionInfo storeInfo;
		public string price;
		public string quantity;
		public string currencyId;
        public int? requiredPvPTier;
		public System.Action<StoreItemDetailsOrgParams> OnPurchaseItem;
		public System.Action<StoreDefinitionInfo> OnPurchaseSuccess;
		public System.Action<StoreDefinitionInfo> OnPurchaseFailed;
		public System.Action<StoreDefinitionInfo, CostOptionInfo> OnConfirmPurchaseOption;
		public System.Action<string> OnStoreRewardItemClicked;
		
		public StoreItemDetailsOrgParams()
		{
		}
	}

	public class StoreView : BaseStoreView, IGameComponent<StoreViewParams>, HideableGameComponent{

		[Inject]
		public ShowInboxViewSignal<NoParams> showInboxViewSignal {get;set;}

		[Inject]
		public ShowChatBarViewSignal<ChatBarViewParams> showChatBarViewSignal {get;set;}

		[SerializeField]
		public StoresContainerOrg storeOrg;
		[SerializeField]
		private PackDetailsOrg packDetailsOrg;
		[SerializeField]
		public ConfirmIAPPurchaseOrg confirmIAPOrg;
		

		[Inject]
		public ShowBackgroundViewSignal<int> showBackgroundViewSignal {get;set;}

		/// <summary>
		/// Both last-purchased fields are set only in OnConfirmPurchaseOption, just before a
		/// purchase is dispatched, and stay null until then; CanBuyAgain, OnBuySameAgain and
		/// ShowPurchaseResult read them.
		/// </summary>
		protected StoreDefinitionInfo lastPurchasedStoreDefinitionInfo;
		protected CostOptionInfo lastPurchasedCostOptionInfo;
		ConfirmIAPPurchaseOrgParams _PurchasePanelOrgParams;
		/// <summary>
		/// Creates one params object lazily and refreshes its services and callbacks on every call,
		/// so all callers share the same instance; ConfirmPurchase then sets storeDefinitionInfo on
		/// it.
		/// </summary>
		protected ConfirmIAPPurchaseOrgParams GetConfirmPurchasePanelOrgParams()
		{
			if(_PurchasePanelOrgParams == null){
				_PurchasePanelOrgParams = new ConfirmIAPPurchaseOrgParams();
			}
			_PurchasePanelOrgParams.assetsMgtService = assetsMgtService;
			_PurchasePanelOrgParams.cancelCallback = OnCancelPurchase;
			_PurchasePanelOrgParams.OnPurchaseItem = PurchaseIAP;
			_PurchasePanelOrgParams.cardDefinitionService = cardDefinitionService;
			_PurchasePanelOrgParams.lootService = lootService;
			_PurchasePanelOrgParams.playerService = playerService;
			_PurchasePanelOrgParams.timeService = timeService;
			_PurchasePanelOrgParams.OnStoreRewardItemClicked = OnStoreRewardItemClicked;
            _PurchasePanelOrgParams.storePurchasingService = storePurchasingService;
			return _PurchasePanelOrgParams;
		}
		
		void OnEnable(){
			Debug.Log("Store view activated");
		}

		public virtual void Init()
		{
		}

		public void Show(StoreViewParams p)
		{
			showBackgroundViewSignal.Dispatch(2);

			base.TurnOn();
			// Starts on the store list every time, never on a details panel left open from before.
			packDetailsOrg.gameObject.SetActive(false);
			storeOrg.gameObject.SetActive(true);
			if(p != null){
				// AllyPoint is passed as the extra currency for the base store to show.
				ShowStore(p.showCardPacks, p.callback, p.deeplinkItem, "AllyPoint");
				p.deeplinkItem = string.Empty;
			}
			ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.StoreViewEntered);
		}
        /// <summary>
        /// Makes the chat bar visible before the base class builds the store; ShowPackDetails hides
        /// it and RefreshPacks shows it again.
        /// </summary>
        protected override void ShowStore(bool showCardPacks, System.Action callback, string deeplinkItem, string additionalCurrencyToShow = null)
        {
			ChatBarViewParams p = new ChatBarViewParams();
			p.isVisible = true;
			showChatBarViewSignal.Dispatch(p);
            base.ShowStore(showCardPacks, callback, deeplinkItem, additionalCurrencyToShow);
        }
		/// <summary>
		/// Adds the IAP confirmation panel to the panels the base class hides.
		/// </summary>
		public override void HideAllPanels()
		{
			base.HideAllPanels();
			confirmIAPOrg.gameObject.SetActive(false);
		}
		protected override void InitDialogs()
		{
			base.InitDialogs();
			confirmIAPOrg.gameObject.SetActive(false);
		}
		/// <summary>
		/// Opens the IAP confirmation panel for one item; its buy action runs PurchaseIAP and its
		/// cancel runs OnCancelPurchase.
		/// </summary>
		protected virtual void ConfirmPurchase(StoreDefinitionInfo sdi)
		{
			confirmIAPOrg.gameObject.SetActive(true);
			ConfirmIAPPurchaseOrgParams p = GetConfirmPurchasePanelOrgParams();
			p.storeDefinitionInfo = sdi;
			confirmIAPOrg.Populate(p);
		}
		
		/// <summary>
		/// True only when a previous purchase was recorded, its currency differs from the name
		/// GetAvailabilityName gives for the product, and the player still holds that amount; e.g.
		/// last paid 100 Gem returns HasInventoryItem(100, "Gem").
		/// </summary>
		public bool CanBuyAgain()
		{
			Debug.Log("CanBuyAgain +++/---");
			if(lastPurchasedStoreDefinitionInfo != null && lastPurchasedCostOptionInfo != null && !lastPurchasedCostOptionInfo.currency.Equals(MonocleGameConstants.GetAvailabilityName(lastPurchasedStoreDefinitionInfo.productID)))
			{
				bool hasEnoughFunds = playerService.HasInventoryItem(lastPurchasedCostOptionInfo.quantity, lastPurchasedCostOptionInfo.currency);
				return hasEnoughFunds;				
			}
			return false;
		}
		
		public CostOptionInfo GetBuyAgainCost()
		{
			return lastPurchasedCostOptionInfo;
		}
		
		public void OnGoldDetails()
		{
			ShowInventoryItemDetailsParams p = new ShowInventoryItemDetailsParams() { 
				itemId = "Gold" 
			};
			showInventoryItemDetailsPopupViewSignal.Dispatch(p);
		}
		public void OnGemDetails()
		{
			ShowInventoryItemDetailsParams p = new ShowInventoryItemDetailsParams() { 
				itemId = "Gem" 
			};
			showInventoryItemDetailsPopupViewSignal.Dispatch(p);
		}
		public void OnAllyPointDetails()
		{
			ShowInventoryItemDetailsParams p = new ShowInventoryItemDetailsParams() { 
				itemId = "AllyPoint"
			};
			showInventoryItemDetailsPopupViewSignal.Dispatch(p);
		}
		
		/// <summary>
		/// During the mandatory FTUE phase: if the FTUE pack is highlighted, only that pack may
		/// open and opening it reports the highlight as triggered; any other highlight except None
		/// blocks every item; with None, any item opens.
		/// </summary>
		protected void ShowPackDetails(StoreItemDetailsOrgParams p)
		{
			// Check FTUE
			if (ftueManagerService.IsInMandatoryFlowPhase ())
			{
				var h = ftueManagerService.GetHighlightedElement();
				if (h == FtueSequenceStepHighlight.HighlightElements.StoreView_FtuePack)
				{
					if (!p.storeInfo.productID.Equals("store_productID_ftuePack")){
						return;
					}

					ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.StoreView_FtuePack);
				} 
				else if (h != FtueSequenceStepHighlight.HighlightElements.None)
				{
					return;
				}
			}

				
			// With no details panel assigned, nothing is shown and no FTUE trigger fires.
			if(packDetailsOrg != null)
			{
				p.cardDefinitionService = cardDefinitionService;
				p.lootService = lootService;
				p.timeService = timeService;
				p.OnStoreRewardItemClicked = OnStoreRewardItemClicked;
                p.OnConfirmPurchaseOption = OnConfirmPurchaseOption;
				packDetailsOrg.gameObject.SetActive(true);
				storeOrg.gameObject.SetActive(false);
				packDetailsOrg.Populate(p);
			
				ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.StoreItemDetailsShown);
			
				ChatBarViewParams chatBarParams = new ChatBarViewParams();
				chatBarParams.isVisible = false;
				// The chat bar stays hidden while details are open; RefreshPacks restores it.
				showChatBarViewSignal.Dispatch(chatBarParams);
			}
		}
		
		/// <summary>
		/// Rebuilds the store list with the current deep link so the list can select that item.
		/// </summary>
		protected override void InitStores()
		{
			var p = GetStoreOrgParams();
			p.deepLinkItemID = deeplinkItem;
			storeOrg.Populate(p);
		}

		/// <summary>
		/// Back is ignored in mandatory FTUE. From details with no deep link it returns to the
		/// list; from details opened by deep link, or from the list itself, it leaves the store and
		/// forgets the selected tab.
		/// </summary>
		public override void OnNavBackButton()
		{
			if(ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			//If we have gone into a pack details, we want to take it back to store items
			if(packDetailsOrg.gameObject.activeSelf)
			{
				StoresListOrgParams p = GetStoreOrgParams();
				//if it does not have deep link item id we want to take it back to store items, otherwise we want to close the store and go somewhere else
				if(string.IsNullOrEmpty(p.deepLinkItemID))
				{
					RefreshPacks();
				}
				else
				{
					navBackButtonTriggered.Dispatch(true);
					storeOrg.ClearPreviousSelectedTab();
				}
			}
			else
			{
				navBackButtonTriggered.Dispatch(true);
				storeOrg.ClearPreviousSelectedTab();
			}
		}

		public override void OnNavHomeButton()
		{
			storeOrg.ClearPreviousSelectedTab();
			base.OnNavHomeButton();
		}

		/// <summary>
		/// Returns from details to a rebuilt list with the chat bar shown; ShowRewardedVideo also
		/// calls it when an ad ends.
		/// </summary>
		public void RefreshPacks()
		{
			packDetailsOrg.gameObject.SetActive(false);
			storeOrg.gameObject.SetActive(true);
			InitStores();
			ChatBarViewParams p = new ChatBarViewParams();
			p.isVisible = true;
			showChatBarViewSignal.Dispatch(p);
		}

		/// <summary>
		/// Repeats the last recorded purchase with in-game currency. If the recorded cost is
		/// unaffordable, it tries the cost options for today's purchase count and takes the first
		/// affordable one, e.g. recorded 100 Gem, player has 50 Gem and 600 Gold, options list 500
		/// Gold: it switches to 500 Gold. If none is affordable the recorded cost is dispatched
		/// unchanged.
		/// </summary>
		public void OnBuySameAgain()
		{
			Debug.Log("OnBuySameAgain:");
			if(lastPurchasedStoreDefinitionInfo != null && lastPurchasedCostOptionInfo != null)
			{
				bool hasEnoughFunds = playerService.HasInventoryItem(lastPurchasedCostOptionInfo.quantity, lastPurchasedCostOptionInfo.currency);
				if(!hasEnoughFunds){
					var costOptions = lastPurchasedStoreDefinitionInfo.GetCostOptions(playerService.GetAmountPurchasedToday(lastPurchasedStoreDefinitionInfo));
					foreach(var coi in costOptions){
						hasEnoughFunds = playerService.HasInventoryItem(coi.quantity, coi.currency);
						if(hasEnoughFunds){
							// Edits the stored cost option object itself, so later CanBuyAgain and
							// GetBuyAgainCost see the new currency and quantity.
							lastPurchasedCostOptionInfo.currency = coi.currency;
							lastPurchasedCostOptionInfo.quantity = coi.quantity;
							break;
						}
					}
				}
				var p = new PurchaseItemWithGameCurrencyParams();
				p.storeDefinitionInfo = lastPurchasedStoreDefinitionInfo;
				p.currencyName = lastPurchasedCostOptionInfo.currency;
				p.currencyQty = lastPurchasedCostOptionInfo.quantity;
				p.callbackForSuccess = OnPurchaseWithGameCurrencySuccess;
				p.callbackForFail = OnPurchaseWithGameCurrencyFailed;
				purchaseItemWithGameCurrencySignal.Dispatch(p);
			}
		}
        /// <summary>
        /// Handles a buy tap on one cost option. Items with native store products go to real-money
        /// purchase; others check funds, show a popup on shortfall, or record the choice and
        /// dispatch a currency purchase, first through a rewarded video when the item has one, an
        /// ad unit is configured and the currency equals the product's availability name.
        /// </summary>
        public void OnConfirmPurchaseOption(StoreDefinitionInfo sdi, CostOptionInfo coi)
        {
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                var h = ftueManagerService.GetHighlightedElement();
                // In mandatory FTUE only no highlight or the buy-button highlight lets the tap
                // through.
                if (h != FtueSequenceStepHighlight.HighlightElements.None && h != FtueSequenceStepHighlight.HighlightElements.StoreView_BuyPackButton)
                {
                    return;
                }

                // Reported even when nothing was highlighted.
                ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.StoreView_BuyPackButton);
            }
            if (sdi.nativeStoreProducts != null && sdi.nativeStoreProducts.Count > 0)
            {
                // Recorded before purchasing so the reward room and buy-again logic know what was
                // bought.
                lastPurchasedStoreDefinitionInfo = sdi;
                lastPurchasedCostOptionInfo = coi;
                PurchaseIAP(sdi);
            }
            else
            {
                var currencyId = coi.currency;
                var currencyQty = coi.quantity;

                if (!CanPurchase(currencyQty, currencyId))
                {
                    //not enough gems. bring up a dialog offering to buy some
                    if (currencyId.Equals("Gem"))
                    {
                        ShowNotEnoughGemsPopup();
                    }
                    else
                    {
                        ShowNotEnoughCurrencyPopup();
                    }
                }
                else
                {
                    lastPurchasedStoreDefinitionInfo = sdi;
                    lastPurchasedCostOptionInfo = coi;
                    PurchaseItemWithGameCurrencyParams commandParams = new PurchaseItemWithGameCurrencyParams();
                    commandParams.storeDefinitionInfo = sdi;
                    commandParams.currencyName = coi.currency;
                    commandParams.currencyQty = coi.quantity;
                    commandParams.callbackForSuccess = OnPurchaseWithGameCurrencySuccess;
                    commandParams.callbackForFail = OnPurchaseWithGameCurrencyFailed;

                    // The ad unit is looked up only when the item defines a rewarded video; a null
                    // unit means a direct dispatch.
                    string adUnit = sdi.rewardedVideo == null ? null : playerService.gameConfigurationService.localConfService.conf.config.GetRewardedVideoAdUnit();
                    if (adUnit != null && currencyId.Equals(MonocleGameConstants.GetAvailabilityName(sdi.productID)))
                    {
                        ShowRewardedVideo(
                            adUnit,
                            () =>
                            {
                                purchaseItemWithGameCurrencySignal.Dispatch(commandParams);
                            },
                            () =>
                            {
                            }
                        );
                    }
                    else
                    {
                        purchaseItemWithGameCurrencySignal.Dispatch(commandParams);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes one handler per rewarded-video event, shows the sync popup and requests an
        /// ad. On load it logs a start analytics event and shows the ad. Each other event runs
        /// done, which unsubscribes every handler, hides the popup, refreshes the store and
        /// requests another ad if none is cached, then calls success (shown only) or failure.
        /// </summary>
        private void ShowRewardedVideo(string adUnit, System.Action success, System.Action failure)
        {
            string pre = "<color=#A9C3E5>MoPub Ads</color>: ";

            // Declared as null first so done and each handler can capture all of them before they
            // are assigned.
            System.Action<string> loaded = null;
            System.Action<string> failed = null;
            System.Action<string> expired = null;
            System.Action<string> shown = null;
            System.Action<string> failedToPlay = null;
            System.Action<string> closed = null;
            System.Action<string> leaving = null;

            System.Action done = () =>
            {
                MoPubManager.onRewardedVideoLoadedEvent -= loaded;
                MoPubManager.onRewardedVideoFailedEvent -= failed;
                MoPubManager.onRewardedVideoExpiredEvent -= expired;
                MoPubManager.onRewardedVideoShownEvent -= shown;
                MoPubManager.onRewardedVideoFailedToPlayEvent -= failedToPlay;
                MoPubManager.onRewardedVideoClosedEvent -= closed;
                MoPubManager.onRewardedVideoLeavingApplicationEvent -= leaving;
                playerService.showServerSyncPopupSignal.Dispatch(false);
                RefreshPacks();
                string configuredAdUnit = playerService.gameConfigurationService.localConfService.conf.config.GetRewardedVideoAdUnit();
                // Requests a replacement ad for the configured unit when none is cached.
                if (!string.IsNullOrEmpty(configuredAdUnit) && !MoPub.hasRewardedVideo(configuredAdUnit))
                {
                    MoPub.requestRewardedVideo(configuredAdUnit, null, null, 99999d, 99999d, null);
                }
            };

            loaded = (unit) =>
            {
                // Only the load handler is dropped here; the rest stay subscribed until a terminal
                // event runs done.
                MoPubManager.onRewardedVideoLoadedEvent -= loaded;
                playerService.showServerSyncPopupSignal.Dispatch(false);
                playerService.serverService.GetServerManager().RecordAnalytics(
                    "rewardedVideoStart",
                    timeService.s.time,
                    new List<object>(),
                    () =>
                    {
                        Debug.Log("Rewarded video watched analytics logged");
                    },
                    new ServerManager.ErrorResponseHandler((err, errorResp) =>
                    {
                        Debug.LogError("Recording analytics for watching rewarded video failed: " + err + " " + errorResp.message);
                    })
                );
                MoPub.showRewardedVideo(unit);
            };

            failed = (unit) =>
            {
                Debug.LogWarningFormat("{0}Rewarded video {1} failed transmission", pre, unit);
                done.Invoke();
                failure.Invoke();
            };

            expired = (unit) =>
            {
                Debug.LogWarningFormat("{0}Rewarded video {1} expired", pre, unit);
                done.Invoke();
                failure.Invoke();
            };

            // Shown is the only event that calls success, which dispatches the held-back purchase.
            shown = (unit) =>
            {
                Debug.LogFormat("{0}Rewarded video {1} shown", pre, unit);
                done.Invoke();
                success.Invoke();
            };

            failedToPlay = (unit) =>
            {
                Debug.LogWarningFormat("{0}Rewarded video {1} failed to play", pre, unit);
                done.Invoke();
                failure.Invoke();
            };

            closed = (unit) =>
            {
                Debug.LogWarningFormat("{0}Rewarded video {1} was closed before finishing", pre, unit);
                done.Invoke();
                failure.Invoke();
            };

            leaving = (unit) =>
            {
                Debug.LogWarningFormat("{0}Rewarded video {1} was not finished and app was closed", pre, unit);
                done.Invoke();
                failure.Invoke();
            };

            // Handlers are attached before the request so its callbacks reach them.
            MoPubManager.onRewardedVideoLoadedEvent += loaded;
            MoPubManager.onRewardedVideoFailedEvent += failed;
            MoPubManager.onRewardedVideoExpiredEvent += expired;
            MoPubManager.onRewardedVideoShownEvent += shown;
            MoPubManager.onRewardedVideoFailedToPlayEvent += failedToPlay;
            MoPubManager.onRewardedVideoClosedEvent += closed;
            MoPubManager.onRewardedVideoLeavingApplicationEvent += leaving;

            playerService.showServerSyncPopupSignal.Dispatch(true);
            MoPub.requestRewardedVideo(adUnit, null, null, 99999d, 99999d, null);
            Debug.LogFormat("{0}rewarded video requested, waiting on callbacks.", pre);
        }

        /// <summary>
        /// Real-money results go to the reward room with no buy-again callback set.
        /// </summary>
        public override void ShowPurchaseResult(InAppPurchaseResponse response)
        {
            RewardRoomViewParams p = new RewardRoomViewParams();
            p.itemsAwarded = response.inventoryItemsGranted;
            p.cardsAwarded = response.cardsAwarded;
            p.storeDefinitionInfo = lastPurchasedStoreDefinitionInfo;
            showRewardRoomViewSignal.Dispatch(p);
        }
		/// <summary>
		/// Expects both last-purchased fields set. Buy-again is offered unless the last payment
		/// used the product's availability currency name, matching CanBuyAgain.
		/// </summary>
		public override void ShowPurchaseResult(PurchaseResponse pr)
		{
			RewardRoomViewParams p = new RewardRoomViewParams();
			p.itemsAwarded = pr.itemsAwarded;
			p.cardsAwarded = pr.cardsAwarded;
			p.storeDefinitionInfo = lastPurchasedStoreDefinitionInfo;
			if(lastPurchasedCostOptionInfo.currency.Equals(MonocleGameConstants.GetAvailabilityName(lastPurchasedStoreDefinitionInfo.productID))){
				p.buyAgainCallback = null;
			}else{
				p.buyAgainCallback = OnBuySameAgain;
			}			
			showRewardRoomViewSignal.Dispatch(p);
		}
		
		public void OnMessageRequest()
		{
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			showInboxViewSignal.Dispatch(null);
		}
	
		/// <summary>
		/// Real-money items with loot besides gems open details; gem-only real-money items are
		/// bought straight away; game-currency items always open details.
		/// </summary>
		protected override void OnPurchaseItem(StoreItemDetailsOrgParams p)
		{
			if(p.storeInfo.nativeStoreProducts != null && p.storeInfo.nativeStoreProducts.Count > 0)
            {
                if (p.storeInfo.HasLootOtherThanGems())
                {
                    ShowPackDetails(p);
                }
                else
                {
				    PurchaseIAP(p.storeInfo);
                }
			}
			else
			{
				ShowPackDetails(p);
			}
		}
		
		protected void PurchaseIAP(StoreDefinitionInfo sdi)
		{
			var p = new PurchaseItemWithCashParams();
			p.storeDefinitionInfo = sdi;
			p.callbackForCashSuccess = OnPurchaseIAPSuccess;
			p.callbackForPurchaseWithCashFail = OnPurchaseIAPFailed;
			purchaseItemWithCashSignal.Dispatch(p);
		}
		
		/// <summary>
		/// Refreshes the HUD before the reward room so balances show the purchase.
		/// </summary>
		public void OnPurchaseIAPSuccess(InAppPurchaseResponse iapResponse)
		{
			storeHUDOrg.Populate(GetStoreHUDOrgParams());
			ShowPurchaseResult(iapResponse);
		}
	
		/// <summary>
		/// Builds a one-button failure popup whose description key carries the reason's enum name,
		/// e.g. UserCancelled gives kLang_Store_PurchaseFailure.UserCancelled.
		/// </summary>
		public void OnPurchaseIAPFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.LogWarning("OnPurchaseIAPFailed:" + product.definition.id + " Reason:" + reason.ToString());
			Panel1ChoiceInfo p = new Panel1ChoiceInfo();
			p.titleText = LocalizationManager.GetInstance().GetString("kLang_Store.PurchasedFailed");
			p.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Store_PurchaseFailure." + reason.ToString());
			p.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			showPopup1Signal.Dispatch(p);
		}

		/// <summary>
		/// Answers an FTUE request for a rect to highlight, only while this view is active; an
		/// element it doesn't handle, or one it cannot find, leaves the callback uncalled.
		/// </summary>
		public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, System.Action<FtueSequenceStepHighlight> callback)
		{
			if (this.gameObject.activeSelf == false) {
				return;
			}

			RectTransform highlightRect = null;
			switch (highlight.highlightElement)
			{
			case FtueSequenceStepHighlight.HighlightElements.StoreView_FtuePack:
				// GetComponentsInChildren skips inactive children by default; if several items
				// match, the last one found wins.
				LargeStoreItemOrg[] items = this.gameObject.GetComponentsInChildren <LargeStoreItemOrg>();
				foreach (LargeStoreItemOrg item in items)
				{
					if (item.sdi != null && item.sdi.productID.Equals("store_productID_ftuePack"))
					{
						highlightRect = item.GetComponent<RectTransform>();
					}
				}
				highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
				break;
			case FtueSequenceStepHighlight.HighlightElements.StoreView_BuyPackButton:
				highlightRect = packDetailsOrg.buyButtonRectTransform;
				highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
				break;
			case FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton:
				highlightRect = storeHUDOrg.homeButton.GetComponent<RectTransform>();
				highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
				break;
			}
			if (highlightRect != null)
			{
				highlight.element = highlightRect;
				callback(highlight);
			}
		}
	}
}
