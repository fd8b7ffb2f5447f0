/*
 * Offers one store product for purchase with in-game currency. Show looks up the product's store
 * definition, fills the title, body, price button and the player's balance from a cost option, and
 * rebuilds the reward rows from the product's loot table. The definition and cost option chosen in
 * Show stay in fields and are read later by OnPurchaseButton, so Show must run first. The purchase
 * button either dispatches a currency purchase signal or, when the player lacks the price, opens
 * the gem store. Escape and the close button run the caller's callback and hide the popup.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle {
	public class QuickPurchasePopupView : View
	{
		[SerializeField] private TMP_Text itemTitleLabel;

		[SerializeField] private TMP_Text itemBodyLabel;

		[SerializeField] private Image buttonSprite;

		[SerializeField] private TMP_Text buttonLabel;

		[SerializeField] private Image inventorySprite;

		[SerializeField] private TMP_Text inventoryQtyLabel;

		[SerializeField] private Transform contentParent;

		[SerializeField] private StoreRewardsItemOrg storeRewardsItemPrefab;

		private StoreDefinitionInfo currentStoreDefinitionInfo;

		private CostOptionInfo currentCostOptionInfo;

		private Action onCloseCallback;

		/// <summary>
		/// Names of items already given a reward row during the current Show, so an item listed in
		/// several loot table entries gets only one row; cleared at the start of each rebuild.
		/// </summary>
		protected List<string> usedItemsList = new List<string>();

		[Inject]
		public StoreDefinitionService storeDefinitionService { get; set; }

		[Inject]
		public FtueManagerService ftueManagerService { get; set; }

		[Inject]
		public MonocleAssetsManagementService assetsMgtService { get; set; }

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public PurchaseItemWithGameCurrencySignal<PurchaseItemWithGameCurrencyParams> purchaseItemWithGameCurrencySignal { get; set; }

		[Inject]
		public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }

		[Inject]
		public SharedLootService sharedLootService { get; set; }

		[Inject]
		public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }

		protected override void Awake()
		{
			base.Awake();
		}

		private void Update()
		{
			// GetKey stays true while Escape is held, but OnCloseButton deactivates the object,
			// which stops Update, so one press closes the popup once.
			if (Input.GetKey(KeyCode.Escape))
			{
				OnCloseButton();
			}
		}

		public virtual void Init()
		{
		}

		public void Show(QuickPurchasePopupViewParams viewParams)
		{
			currentStoreDefinitionInfo = storeDefinitionService.GetStoreDefinitionInfoForProductID(viewParams.productID);
			// When no definition matches the product ID, the popup is not activated and the field
			// is left null, so OnPurchaseButton then does nothing.
			if (currentStoreDefinitionInfo != null)
			{
				onCloseCallback = viewParams.callback;
				string value = LocalizationManager.GetInstance().GetString(currentStoreDefinitionInfo.itemName);
				itemTitleLabel.text = LocalizationManager.GetInstance().GetString("kLang_QuickPurchaseView.Title", value);
				// Without cost options the price labels and currentCostOptionInfo keep whatever an
				// earlier Show set.
				if (currentStoreDefinitionInfo.costOptions != null && currentStoreDefinitionInfo.costOptions.Count > 0)
				{
					// The options offered depend on how many the player has bought today; only the
					// first is shown and later charged.
					currentCostOptionInfo = currentStoreDefinitionInfo.GetCostOptions(playerService.GetAmountPurchasedToday(currentStoreDefinitionInfo))[0];
					// For example, quantity 50 with a currency key that localizes to "Gems" gives
					// "50 Gems".
					string text = currentCostOptionInfo.quantity + " " + LocalizationManager.GetInstance().GetString(currentCostOptionInfo.currency);
					itemBodyLabel.text = LocalizationManager.GetInstance().GetString("kLang_QuickPurchaseView.Body", new List<string>{ value, text });
					buttonSprite.sprite = assetsMgtService.GetIcon(currentCostOptionInfo.currency);
					buttonLabel.text = currentCostOptionInfo.quantity.ToString();
					inventorySprite.sprite = assetsMgtService.GetIcon(currentCostOptionInfo.currency);
					inventoryQtyLabel.text = playerService.GetAmount(currentCostOptionInfo.currency).ToString();
				}
				// Destroy takes effect at the end of the frame, so childCount does not shrink
				// during this loop and every old row is reached.
				for (int i = 0; i < contentParent.transform.childCount; i++)
				{
					UnityEngine.Object.Destroy(contentParent.transform.GetChild(i).gameObject);
				}
				Dictionary<string, MinMaxAmounts> minAndMaxAmounts = sharedLootService.GetMinAndMaxAmounts(currentStoreDefinitionInfo.lootTable);
				usedItemsList.Clear();
				foreach (List<LootTableEntryInfo> entry in currentStoreDefinitionInfo.lootTable.entries)
				{
					foreach (LootTableEntryInfo item in entry)
					{
						// Entries named "None" get no row.
						if (!item.itemName.Equals("None") && !usedItemsList.Contains(item.itemName))
						{
							usedItemsList.Add(item.itemName);
							StoreRewardsItemOrg storeRewardsItemOrg = UnityEngine.Object.Instantiate(storeRewardsItemPrefab, contentParent);
							storeRewardsItemOrg.transform.localScale = Vector3.one;
							MinMaxAmounts minMaxAmounts = minAndMaxAmounts[item.itemName];
							string amountsText = MonocleGameConstants.FormatLargeNumberWithUnits(minMaxAmounts.minAmount);
							// Equal amounts show one number; a minimum of 100 and maximum of 250
							// show the two formatted values joined by a hyphen.
							if (minMaxAmounts.minAmount != minMaxAmounts.maxAmount)
							{
								amountsText = MonocleGameConstants.FormatLargeNumberWithUnits(minMaxAmounts.minAmount) + "-" + MonocleGameConstants.FormatLargeNumberWithUnits(minMaxAmounts.maxAmount);
							}
							storeRewardsItemOrg.PopulateByInventoryItemName(assetsMgtService, item.itemName, amountsText, playerService.DoesPlayerNeedEquipment(item.itemName), OnStoreRewardItemClicked);
						}
					}
				}
				gameObject.SetActive(true);
				ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
			}
		}

		public void OnStoreRewardItemClicked(string itemName)
		{
			ShowInventoryItemDetailsParams item = new ShowInventoryItemDetailsParams
			{
				itemId = itemName
			};
			showInventoryItemDetailsPopupViewSignal.Dispatch(item);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnPurchaseButton()
		{
			// Hidden before either branch runs; unlike closing, this path does not call
			// onCloseCallback.
			Hide();
			if (currentStoreDefinitionInfo != null)
			{
				// Checks the balance locally before dispatching; the success and failure callbacks
				// come back through the signal's handler.
				if (playerService.HasInventoryItem(currentCostOptionInfo.quantity, currentCostOptionInfo.currency))
				{
					PurchaseItemWithGameCurrencyParams value = new PurchaseItemWithGameCurrencyParams
					{
						storeDefinitionInfo = currentStoreDefinitionInfo,
						currencyName = currentCostOptionInfo.currency,
						currencyQty = currentCostOptionInfo.quantity,
						callbackForSuccess = OnPurchaseWithGameCurrencySuccess,
						callbackForFail = OnPurchaseWithGameCurrencyFailed
					};
					purchaseItemWithGameCurrencySignal.Dispatch(value);
				}
				else
				{
					StoreViewParams value2 = new StoreViewParams(false, null, "gemStore");
					showStoreSignal.Dispatch(value2);
				}
			}
		}

		public void OnPurchaseWithGameCurrencySuccess(PurchaseResponse response)
		{
		}

		public void OnPurchaseWithGameCurrencyFailed(string currencyId)
		{
			Debug.LogError("OnPurchaseWithGameCurrencyFailed");
		}

		public void OnCloseButton()
		{
			// The caller's callback runs before the popup is hidden.
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			if (onCloseCallback != null)
			{
				onCloseCallback();
			}
			Hide();
		}

		public void OnPlayerModelUpdated()
		{
		}
	}
}
