/*
 * An abstract Strange IoC view that store screens build on. ShowStore records the close callback,
 * deeplink item and extra currency, then runs TurnOn, InitHUD, InitStores and InitDialogs in that
 * order; InitStores, InitDialogs, HideAllPanels and OnPurchaseItem are left empty for subclasses.
 * Injected services are copied into lazily created parameter objects that are reused on every
 * call. Success handlers refresh the HUD and dispatch the reward room, failure handlers raise
 * insufficient-currency popups, and some of those popups open another store whose closing
 * refreshes the HUD again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	public abstract class BaseStoreView : View
	{
		// Services

		[Inject] public MonocleAssetsManagementService				assetsMgtService { get; set; }
		[Inject] public GameConfigurationService 					gameConfigurationService { get; set; }
		[Inject] public StorePurchasingService						storePurchasingService { get; set; }
		[Inject] public CardDefinitionService 						cardDefinitionService { get; set; }
		[Inject] public StoreDefinitionService 						storeDefinitionService { get; set; }
		[Inject] public EquipmentRulesService 						equipmentRulesService { get; set; }
		[Inject] public CardRulesService 					        cardRulesService { get; set; }
		[Inject] public FtueManagerService							ftueManagerService { get; set; }
		[Inject] public PlayerService								playerService { get; set; }
		[Inject] public GameRulesService							gameRulesService { get; set; }
		[Inject] public TimeService         					    timeService { get; set; }
		[Inject] public SharedLootService           				lootService { get; set; }

		[Inject] public NavBackButtonTriggered<bool>				navBackButtonTriggered { get; set; }
		[Inject] public HomeButtonTriggeredSignal					homeButtonTriggered { get; set; }

		[Inject] public ShowServerSyncPopupSignal<bool>					showServerSyncPopupSignal { get; set; }

		[Inject] public PurchaseItemWithCashSignal<PurchaseItemWithCashParams> purchaseItemWithCashSignal { get; set; }
		[Inject] public PurchaseItemWithGameCurrencySignal<PurchaseItemWithGameCurrencyParams> purchaseItemWithGameCurrencySignal { get; set; }

		// Signals

		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo>	showPopup1Signal { get; set; }
		[Inject] public ShowPopup2ChoiceSignal<Panel2ChoiceInfo>	showPopup2Signal { get; set; }
		[Inject] public ShowStorePanel<StoreViewParams>				showStoreSignal { get; set; }
		[Inject] public ShowPopupFtueSignal<string>					showPopupFtueSignal { get; set; }
		[Inject] public ShowRewardRoomViewSignal<RewardRoomViewParams> showRewardRoomViewSignal { get; set; }
		[Inject] public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }

		// UI
		[SerializeField] public StoreHUDOrg         		storeHUDOrg;

		/// <summary>
		/// Cached parameter objects, created once per view and reused; each getter rewrites every
		/// field, so a new additionalCurrencyToShow or closeCallback from a later ShowStore reaches
		/// the same instance.
		/// </summary>
		StoreHUDOrgParams									_StoreHUDOrgParams = null;
		StoresListOrgParams									_StoreOrgParams = null;

		// General data
		protected Action									closeCallback;
		/// <summary>
		/// Read by OnCancelPurchase to decide whether cancelling a purchase also closes the store;
		/// this class only reads it and never assigns it.
		/// </summary>
		protected bool										closeStoreAfterPurchase;
		protected string									deeplinkItem;
		protected string									additionalCurrencyToShow;

        ////////////////////////////////////////////////////////////////////////////////////////////////
        ///// Panel lifecycle
		
		protected StoreHUDOrgParams GetStoreHUDOrgParams()
		{
			if (_StoreHUDOrgParams == null)
			{
				_StoreHUDOrgParams = new StoreHUDOrgParams();
			}

			_StoreHUDOrgParams.playerService = playerService;
			_StoreHUDOrgParams.extraCurrencyName = additionalCurrencyToShow;
			_StoreHUDOrgParams.assetsMgtService = this.assetsMgtService;

			return _StoreHUDOrgParams;
		}

		protected StoresListOrgParams GetStoreOrgParams()
		{
			if (_StoreOrgParams == null)
			{
				_StoreOrgParams = new StoresListOrgParams();
			}

			_StoreOrgParams.assetsMgtService = this.assetsMgtService;
			_StoreOrgParams.playerService = this.playerService;
			_StoreOrgParams.cardDefinitionService = this.cardDefinitionService;
			_StoreOrgParams.storePurchasingService = this.storePurchasingService;
			_StoreOrgParams.gameConfigurationService = this.gameConfigurationService;
			_StoreOrgParams.ftueManagerService = this.ftueManagerService;
			_StoreOrgParams.timeService = this.timeService;
			_StoreOrgParams.storeDefinitionService = storeDefinitionService;
			_StoreOrgParams.equipmentRulesService = equipmentRulesService;
			_StoreOrgParams.cardRulesService = cardRulesService;

			// Stores the closeCallback delegate as it is at call time, not this.OnCancelButton, so
			// the list's cancel runs the caller's callback without the dismiss sound or
			// HideAllPanels. ShowStore sets closeCallback before InitStores, so a subclass calling
			// this getter from InitStores gets the current one.
			_StoreOrgParams.OnCancelButton = this.closeCallback;
			// The method group binds to the virtual OnPurchaseItem, so a subclass override is what
			// the list invokes.
			_StoreOrgParams.OnPurchaseItem = this.OnPurchaseItem;

			return _StoreOrgParams;
		}

		public virtual void TurnOn()
		{
			this.gameObject.SetActive(true);
			// Activating first and then hiding every panel gives subclasses a blank state before
			// InitStores shows the panels they need.
			this.HideAllPanels();
		}
		
		public virtual void Hide()
		{
			this.gameObject.SetActive(false);
		}

		public virtual void HideAllPanels()
		{

		}

		// Default store
        protected virtual void ShowStore(bool showCardPacks, Action callback, string deeplinkItem, string additionalCurrencyToShow)
		{
			// These fields must be set before the Init calls, because GetStoreHUDOrgParams reads
			// additionalCurrencyToShow and GetStoreOrgParams reads closeCallback.
			this.closeCallback = callback;
			this.deeplinkItem = deeplinkItem;
			this.additionalCurrencyToShow = additionalCurrencyToShow;

			this.TurnOn();
			this.InitHUD();
			this.InitStores();
			this.InitDialogs();
		}

		protected virtual void InitHUD()
		{
			this.storeHUDOrg.Populate(GetStoreHUDOrgParams());
		}

		protected virtual void InitStores()
		{

		}

		protected virtual void InitDialogs()
		{

		}

		/// Show
		public virtual void ShowPurchaseResult(InAppPurchaseResponse response) {
			
			// Show reward room 
			RewardRoomViewParams param = new RewardRoomViewParams();
			// Both ShowPurchaseResult overloads map their own response type onto the same reward
			// room parameters: granted items and awarded cards.
			param.itemsAwarded = response.inventoryItemsGranted;
			param.cardsAwarded = response.cardsAwarded;

			showRewardRoomViewSignal.Dispatch(param);
		}

		public virtual void ShowPurchaseResult(PurchaseResponse pr)
		{
			// Show reward room 
			RewardRoomViewParams param = new RewardRoomViewParams();
			param.itemsAwarded = pr.itemsAwarded;
			param.cardsAwarded = pr.cardsAwarded;

			showRewardRoomViewSignal.Dispatch(param);
		}

		/// Utils
		protected bool CanPurchase(int amount, string currency){

			return playerService.HasInventoryItem(amount, currency);
		}

		protected void ShowNotEnoughCurrencyPopup(int amount, string currencyId)
		{
			// The localization key is the currency id appended to a prefix, e.g. "Gem" gives
			// "kLang_InventoryItem.Gem".
			string currencyLocId = LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + currencyId);

			// Gem and Gold get a two-choice popup with a Store button (Gem opens "gemStore", Gold
			// opens the store with an empty id); any other currency gets an OK-only popup. "N0"
			// adds group separators with no decimals, e.g. 12500 becomes "12,500" in an en-US
			// culture.
			if (currencyId.Equals("Gem") || currencyId.Equals("Gold"))
			{
				Panel2ChoiceInfo info = new Panel2ChoiceInfo();
				info.titleText = LocalizationManager.GetInstance().GetString("kLang_Store.NotEnoughCurrencyTitle", currencyLocId);
				info.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Store.NotEnoughCurrencyBody", new List<string>() { amount.ToString("N0"), currencyLocId });
				info.option2ButtonCallback = () => {
					if (currencyId == "Gem") {
						GoToStore("gemStore");
					} else {
						GoToStore(string.Empty);
					}
				};
				info.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Store");

				this.showPopup2Signal.Dispatch(info);
			}
			else
			{
				Panel1ChoiceInfo info = new Panel1ChoiceInfo();
				info.titleText = LocalizationManager.GetInstance().GetString("kLang_Store.NotEnoughCurrencyTitle", currencyLocId);
				info.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Store.NotEnoughCurrencyBody", new List<string>() { amount.ToString("N0"), currencyLocId });
				info.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				this.showPopup1Signal.Dispatch(info);
			}
		}

		/// <summary>
		/// Generic purchase-failed message with no store link; OnPurchaseWithGameCurrencyFailed
		/// uses it for every currency except "Gem".
		/// </summary>
		protected void ShowNotEnoughCurrencyPopup()
		{
			Panel1ChoiceInfo info = new Panel1ChoiceInfo();
			info.titleText = LocalizationManager.GetInstance().GetString("kLang_Store.PurchasedFailed");
			info.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Store_Desc.InsufficientCurrency");
			info.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			this.showPopup1Signal.Dispatch(info);
		}

		protected void ShowNotEnoughGemsPopup()
		{
			Panel1ChoiceInfo info = new Panel1ChoiceInfo();
			info.titleText = LocalizationManager.GetInstance().GetString("kLang_Store.NotEnoughGems");
			info.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Store_Desc.NotEnoughGems");
			info.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Store");
			// The confirm button is labelled Store and opens the gem store; useCancelButton gives
			// the player a way to decline.
			info.callback = () => {
				GoToStore("gemStore");
			};
			info.useCancelButton = true;
			this.showPopup1Signal.Dispatch(info);
		}
		
        ////////////////////////////////////////////////////////////////////////////////////////////////
		///// Nav Buttons

		public bool OnNavBackButtonTriggered()
		{
			// Hides the view directly and reports the press as handled, with no sound, signal or
			// close callback.
			this.Hide();
			return true;
		}

		public virtual void OnNavBackButton()
		{
			// During the mandatory FTUE phase back is blocked whenever any element is highlighted;
			// it proceeds only when the highlight is None.
			if(ftueManagerService.IsInMandatoryFlowPhase()){
				FtueSequenceStepHighlight.HighlightElements h = ftueManagerService.GetHighlightedElement();
				if(h != FtueSequenceStepHighlight.HighlightElements.None){
					return;
				}
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			this.navBackButtonTriggered.Dispatch(true);
		}
		
        public virtual void OnNavHomeButton()
		{
			// The opposite rule to back: during the mandatory FTUE phase home is allowed only when
			// the home button itself is the highlighted element.
			if(ftueManagerService.IsInMandatoryFlowPhase()){
				FtueSequenceStepHighlight.HighlightElements h = ftueManagerService.GetHighlightedElement();
				if(h != FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton){
					return;
				}

			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			this.homeButtonTriggered.Dispatch();
		}

		public virtual void OnCancelButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			this.HideAllPanels();

			// closeCallback is null if ShowStore was never called or was given null.
			if (closeCallback != null)
			{
				closeCallback();
			}
		}

		public virtual void OnPlayerModelUpdated() 
		{
			// An inactive view skips the refresh; the next ShowStore repopulates the HUD through
			// InitHUD anyway.
			if (gameObject.activeSelf == false) return;

			InitHUD();
		}
		
		public virtual void OnCancelPurchase() {
			// When the flag is false a cancelled purchase leaves the store open.
			if (closeStoreAfterPurchase) {
				OnCancelButton();
			}
		}
		
        ////////////////////////////////////////////////////////////////////////////////////////////////
		///// Purchase

		protected virtual void OnPurchaseItem(StoreItemDetailsOrgParams p){

		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		///// Currency

		protected virtual void GoToStore(string storeID)
		{
			// Passes OnStoreClosed as the new store's close callback so this HUD shows updated
			// balances on return; storeID may be empty, as from the Gold path.
			StoreViewParams param = new StoreViewParams(false, OnStoreClosed, storeID);
			showStoreSignal.Dispatch(param);
		}
		
		public void OnStoreClosed()
		{
			InitHUD();
		}

		public virtual void OnPurchaseWithGameCurrencySuccess(PurchaseResponse pr)
		{
			// The HUD is refreshed before the reward room is dispatched so balances already
			// reflect the spend.
			InitHUD();
			ShowPurchaseResult(pr);
		}
		
		public virtual void OnPurchaseWithGameCurrencyFailed(string currencyId)
		{
			// Only "Gem" links to the gem store here; Gold gets the generic message without a
			// link, unlike the amount-taking ShowNotEnoughCurrencyPopup overload.
			if (currencyId.Equals("Gem")) {
				ShowNotEnoughGemsPopup();
			} else {
				ShowNotEnoughCurrencyPopup();
			}
		}

		public void OnStoreRewardItemClicked(string itemName)
		{
			// Clicks are ignored for the whole mandatory FTUE phase, whatever element is
			// highlighted.
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}

			ShowInventoryItemDetailsParams param = new ShowInventoryItemDetailsParams();
			// The clicked item's name is used directly as the item id for the details popup.
			param.itemId = itemName;

			showInventoryItemDetailsPopupViewSignal.Dispatch(param);
		}
	}
}
