/*
 * Fills a pack details panel: name, description, price, and one entry per distinct reward in the
 * pack's loot table, with the smallest and largest quantity seen for that reward. Populate parses
 * the loot table twice: the first pass builds itemsAmountsList, and the second creates the entries
 * and reads their ranges from it. UpdateCurrencyOptions sets the price text and cost1. It runs at
 * the end of Populate and again on each tick of the time service, which Populate subscribes to
 * once and OnDisable unsubscribes from. OnPurchase passes storeInfo and cost1 to the confirm
 * callback.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using TMPro;
using UnityEngine.EventSystems;

namespace jalvabex.prirovex.monocle
{
	public class PackDetailsOrg : MonoBehaviour, IViewOrganizer
	{

		[SerializeField]
		private CharacterCarouselItem characterCarouselItemPrefab;

		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private GameObject itemsContainer;

		[SerializeField]
		private TMP_Text title;

		[SerializeField]
		private TMP_Text itemName;

		[SerializeField]
		private TMP_Text itemDescription;

		[SerializeField]
		private TMP_Text itemPrice;

		[SerializeField]
		private Image itemCurrency;

		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		public RectTransform buyButtonRectTransform;

		/// <summary>
		/// Set by Populate; OnDisable and OnPurchase do nothing while it is still null.
		/// </summary>
		protected StoreItemDetailsOrgParams parameters;
		/// <summary>
		/// Names that already have an entry in the current Populate, so a name repeated in the loot
		/// table yields only one entry.
		/// </summary>
		protected List<string> usedItemsList = new List<string>();
		/// <summary>
		/// Holds, per item name, the smallest and largest quantity across all loot table rows with
		/// that name; the first pass of Populate fills it and the second reads it.
		/// </summary>
		protected Dictionary<string,MinMaxAmounts> itemsAmountsList = new Dictionary<string,MinMaxAmounts>();
		/// <summary>
		/// Keeps Populate from adding OnTimer to the tick event a second time when it is called
		/// again; OnDisable clears it.
		/// </summary>
		protected bool timerIsOn;
		/// <summary>
		/// Cost option handed to OnConfirmPurchaseOption; when neither a coupon nor any cost option
		/// applies, it keeps its previous value.
		/// </summary>
		protected CostOptionInfo cost1;
		/// <summary>
		/// A value type, so a copy read from the dictionary must be stored back after it is
		/// changed.
		/// </summary>
		protected struct MinMaxAmounts
		{
			public int minAmount;
			public int maxAmount;
		}
		/// <summary>
		/// True when storeInfo lists native store products; the price then comes from the
		/// purchasing product's metadata and the currency icon is hidden.
		/// </summary>
		protected bool usingNativeStore;

		public void Populate(IViewOrganizerParameter p)
		{

			this.parameters = (StoreItemDetailsOrgParams)p;

			// Default heading, replaced with the guaranteed-items text for native store packs.
			title.text = LocalizationManager.GetInstance().GetString("kLang_Store.PossibleItems");

			if (parameters.storeInfo.itemName != null)
			{
				itemName.text = LocalizationManager.GetInstance().GetString(parameters.storeInfo.itemName);
			}
			if (parameters.storeInfo.itemDescription != null)
			{
				itemDescription.text = LocalizationManager.GetInstance().GetString(parameters.storeInfo.itemDescription);
			}
			// Provisional price; UpdateCurrencyOptions overwrites it at the end of Populate.
			itemPrice.text = parameters.price;

			if (parameters.storeInfo.nativeStoreProducts != null && parameters.storeInfo.nativeStoreProducts.Count > 0)
			{
				usingNativeStore = true;
				title.text = LocalizationManager.GetInstance().GetString("kLang_Store.GuaranteedItems");
			}
			else
			{
				Sprite currencySprite = parameters.assetsMgtService.GetIcon(parameters.playerService.GetIconNameForInventoryItem(parameters.currencyId));
				itemCurrency.sprite = currencySprite;
				usingNativeStore = false;
			}

			// Clears the entries from a previous Populate; Destroy takes effect at the end of the
			// frame, so childCount does not shrink while the loop runs.
			for (int i = 0; i < itemsContainer.transform.childCount; i++)
			{
				Destroy(itemsContainer.transform.GetChild(i).gameObject);
			}
			usedItemsList.Clear();
			int numElem = 0;
			itemsAmountsList.Clear();

			//calculate min/max for this list
			parameters.lootService.ParseTable(parameters.storeInfo.lootTable).ForEach((item) =>
			{
				// Rows named "None" are skipped in both passes. Example: rows Gold 100, Gold 250
				// and Gold 100 give a min of 100 and a max of 250.
				if (!item.itemName.Equals("None"))
				{
					if (itemsAmountsList.ContainsKey(item.itemName)) {
						MinMaxAmounts minMax = itemsAmountsList[item.itemName];
						if (item.itemQuantity < minMax.minAmount) {
							minMax.minAmount = item.itemQuantity;
						}
						if (item.itemQuantity > minMax.maxAmount) {
							minMax.maxAmount = item.itemQuantity;
						}

						// Writes the changed copy back; without this, the stored range would keep
						// its first values.
						itemsAmountsList.Remove(item.itemName);
						itemsAmountsList.Add(item.itemName, minMax);
					}
					else {
						MinMaxAmounts minMax = new MinMaxAmounts();
						minMax.minAmount = item.itemQuantity;
						minMax.maxAmount = item.itemQuantity;

						itemsAmountsList.Add(item.itemName, minMax);
					}
				}
			}
			);

			// Second pass over a freshly parsed table; entries appear in the order in which each
			// name first occurs.
			parameters.lootService.ParseTable(parameters.storeInfo.lootTable).ForEach((item) =>
				{

					if (!item.itemName.Equals("None"))
					{
						if (!usedItemsList.Contains(item.itemName))
						{
							numElem++;
							// Cards and shards use the carousel prefab; their names are split on
							// ':', and the second field is the card id, so these names must
							// contain a colon.
							if (MonocleGameConstants.ItemIsCard(item.itemName) || MonocleGameConstants.ItemIsShard(item.itemName))
							{
								CharacterCarouselItem elem = Instantiate(characterCarouselItemPrefab, itemsContainer.transform);
								elem.transform.localScale = Vector3.one;

								string[] cardSplitStrings = item.itemName.Split(':');
								string cardID = cardSplitStrings[1];
								CardDefinitionInfo cardInfo = parameters.cardDefinitionService.GetCardDefinition(cardID);

								elem.SetCardStateInfo(parameters.assetsMgtService, parameters.cardRulesService, parameters.equipmentRulesService, cardInfo, null, 0, MonocleGameConstants.ItemIsShard(item.itemName), true, false);

								// Cards show the unlock label, while shards show their quantity or
								// range.
								if (MonocleGameConstants.ItemIsCard(item.itemName))
								{
									elem.SetDetailText(LocalizationManager.GetInstance().GetString("kLang_CardDetails.UnlockButton"));
								}
								else
								{
									//display the range of shards
									MinMaxAmounts listMinMaxAmount = itemsAmountsList[item.itemName];
									// Shows "min-max" only when the values differ. Otherwise it
									// shows this row's quantity, which then equals both min and
									// max. Example: shard rows of 5 and 20 give "5-20".
									if (listMinMaxAmount.minAmount != listMinMaxAmount.maxAmount)
									{
										elem.SetDetailText(MonocleGameConstants.FormatLargeNumberWithUnits(listMinMaxAmount.minAmount)
											+ "-" + MonocleGameConstants.FormatLargeNumberWithUnits(listMinMaxAmount.maxAmount));
									}
									else
									{
										elem.SetDetailText(MonocleGameConstants.FormatLargeNumberWithUnits(item.itemQuantity));
									}
								}

								// The lambda captures this iteration's item, so each entry reports
								// its own name.
								elem.button.onClick.AddListener(() =>
								{
									parameters.OnStoreRewardItemClicked(item.itemName);
								});
							}
							else
							{
								GameObject elem = Instantiate(itemPrefab, itemsContainer.transform);
								elem.transform.localScale = Vector3.one;
								StoreRewardsItemOrg equipmentElem = elem.GetComponent<StoreRewardsItemOrg>();

								//display the range of amounts
								MinMaxAmounts listMinMaxAmount = itemsAmountsList[item.itemName];
								// amountString starts as the minimum alone and becomes a "min-max"
								// range when the two differ.
								string amountString = MonocleGameConstants.FormatLargeNumberWithUnits(listMinMaxAmount.minAmount);
								if (listMinMaxAmount.minAmount != listMinMaxAmount.maxAmount)
								{
									amountString = MonocleGameConstants.FormatLargeNumberWithUnits(listMinMaxAmount.minAmount)
										+ "-" + MonocleGameConstants.FormatLargeNumberWithUnits(listMinMaxAmount.maxAmount);
								}

								// The flag from DoesPlayerNeedEquipment and the click callback go
								// to the equipment entry.
								equipmentElem.PopulateByInventoryItemName(parameters.assetsMgtService, item.itemName, amountString, parameters.playerService.DoesPlayerNeedEquipment(item.itemName), parameters.OnStoreRewardItemClicked);
							}

							usedItemsList.Add(item.itemName);
						}
					}

				}
			);
			// Sets the price and cost1 now; later ticks repeat this through OnTimer.
			UpdateCurrencyOptions();

			if (!timerIsOn)
			{
				parameters.timeService.s.tick += OnTimer;
				timerIsOn = true;
			}
			// For a ScrollRect, 0 is the bottom of the vertical range.
			scrollRect.verticalNormalizedPosition = 0;

		}

		/// <summary>
		/// Chooses the price label and cost1. For native store packs, it shows the product's
		/// localized price, or null if the product or its metadata is missing. Otherwise it takes
		/// the cost options for today's purchase count, applies the free-ticket rules, then lets a
		/// coupon take precedence. A rewarded video overrides both branches.
		/// </summary>
		protected void UpdateCurrencyOptions()
		{
			if (usingNativeStore) {
				Product p = parameters.storePurchasingService.GetProductByProductID(parameters.storeInfo.productID);
				string localizedString = (p == null || p.metadata == null) ? null : p.metadata.localizedPriceString;
				itemPrice.text = localizedString;
				itemCurrency.gameObject.SetActive(false);

			}
			else {
				bool isFree = false;
				string timeLeftTillReset = null;

				int purchaseAmount = parameters.playerService.GetAmountPurchasedToday(parameters.storeInfo);
				List<CostOptionInfo> costOptions = parameters.storeInfo.GetCostOptions(purchaseAmount);
				// Removes options whose currency starts with the availability prefix when the
				// player holds none of that currency.
				costOptions.RemoveAll((c) =>
					{
						if (c.currency.StartsWith(MonocleGameConstants.GetAvailabilityName("")))
						{
							return parameters.playerService.GetAmount(c.currency) > 0 ? false : true;
						}
						return false;
					}
				);
				// First free-ticket option, or null if there is none.
				CostOptionInfo cFree = costOptions.FirstOrDefault(c => c.currency.StartsWith("FREE_TICKET"));
				// Free tickets count only if the player should see the item, storeInfo has a
				// freeTicket config, and a free-ticket option exists. Otherwise, every free-ticket
				// option is removed.
				if (parameters.playerService.ShouldPlayerSeeStoreItem(parameters.storeInfo) && parameters.storeInfo.freeTicket != null && cFree != null)
				{
					InventoryStateInfo state = parameters.playerService.GetInventoryStateInfo(cFree.currency);
					switch (parameters.playerService.GetInventoryItemType1Status(cFree.currency, parameters.storeInfo.freeTicket))
					{
					// If a ticket is in stock, it becomes the only option. Otherwise the countdown
					// runs to lastRechargeTime plus the interval (3600 seconds adds one hour), and
					// free-ticket options are dropped. With no interval and no ticket, the list is
					// left as it is.
					case INVENTORY_ITEM_STATUS.REGENERATING:
						if (state.itemQuantity > 0)
						{
							costOptions = new List<CostOptionInfo>();
							costOptions.Add(cFree);
							isFree = true;

						}
						else if (parameters.storeInfo.freeTicket.regenIntervalSeconds != null)
						{
							TimeSpan interval = new TimeSpan(0, 0, parameters.storeInfo.freeTicket.regenIntervalSeconds.Value);
							DateTime rechargeTime = state.lastRechargeTime.Value + interval;
							TimeSpan timeTillPrizes = parameters.timeService.GetTimeLeftTillNextReset(rechargeTime);
							timeLeftTillReset = parameters.timeService.s.TimeSpanAsDisplayString(timeTillPrizes, true);
							//take out free tickets from the mics list if it's regenerating
							costOptions = costOptions.Where(co => !co.currency.StartsWith("FREE_TICKET")).ToList();
						}
						break;
					// With no tickets, the free option is dropped; with any tickets, it becomes
					// the only option.
					case INVENTORY_ITEM_STATUS.PENDING_RESET:
						if (state.itemQuantity == 0)
						{
							costOptions = costOptions.Where(co => !co.currency.StartsWith("FREE_TICKET")).ToList();
						}
						else
						{
							isFree = true;
							costOptions = new List<CostOptionInfo>();
							costOptions.Add(cFree);
						}
						break;
					// Free regardless of quantity. Any status not listed leaves costOptions
					// unchanged.
					case INVENTORY_ITEM_STATUS.AVAILABLE:
					case INVENTORY_ITEM_STATUS.RESTING:
						isFree = true;
						costOptions = new List<CostOptionInfo>();
						costOptions.Add(cFree);
						break;
					}
				}
				else
				{
					costOptions = costOptions.Where(co => !co.currency.StartsWith("FREE_TICKET")).ToList();
				}


				// When the item is not free, a coupon for this product wins over paid options: the
				// price shows the coupon count, and cost1 is one unit of the pack's coupon
				// currency.
				int couponAmount = parameters.playerService.GetCouponItemAmount(parameters.storeInfo.productID);
				if (!isFree && couponAmount > 0)
				{
					itemPrice.text = "" + couponAmount;
					cost1 = new CostOptionInfo();
					cost1.currency = MonocleGameConstants.GetStorePackCouponName(parameters.storeInfo.productID);
					cost1.quantity = 1;
				}
				else if (costOptions.Count > 0)
				{
					cost1 = costOptions.First();
					itemPrice.text = GetLabel(cost1.currency, cost1.quantity, isFree, timeLeftTillReset);
				}
				// The currency icon is hidden for free items.
				itemCurrency.gameObject.SetActive(!isFree && !usingNativeStore);
			}

			// Runs after both branches, so a rewarded video always shows the ad label with no
			// icon; cost1 is not changed here.
			if (parameters.storeInfo.rewardedVideo != null) {
				itemCurrency.gameObject.SetActive(false);
				itemPrice.text = "WATCH AD";
			}
		}
		/// <summary>
		/// Returns the quantity with thousands separators (1500 becomes "1,500" in a comma
		/// culture). The localized free text is used only when the item is free with no countdown,
		/// and the result is upper-cased.
		/// </summary>
		protected string GetLabel(string currency, int quantity, bool isFree, string timeLeftTillReset)
		{
			string v;
			if (isFree && !string.IsNullOrEmpty(timeLeftTillReset))
			{
				v = quantity.ToString("N0");
			}
			else if (isFree)
			{
				v = LocalizationManager.GetInstance().GetString("kLang_Store.FreeItem");
			}
			else
			{
				v = quantity.ToString("N0");
			}
			return v.ToUpper();
		}

		/// <summary>
		/// Runs only if subscribed. It unsubscribes and re-shows the currency icon, so the next
		/// Populate starts with the icon visible.
		/// </summary>
		private void OnDisable()
		{
			if (timerIsOn && parameters != null)
			{
				parameters.timeService.s.tick -= OnTimer;
				timerIsOn = false;

				itemCurrency.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Plays the click sound and passes storeInfo and cost1 on; it does nothing before Populate
		/// or without a callback.
		/// </summary>
		public void OnPurchase()
		{
			if (parameters!=null && parameters.OnConfirmPurchaseOption != null) {
				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
				parameters.OnConfirmPurchaseOption(parameters.storeInfo, cost1);
			}
		}

		/// <summary>
		/// Recomputes the price each tick, so countdowns and stock changes show up while the panel
		/// is open.
		/// </summary>
		protected void OnTimer()
		{
			UpdateCurrencyOptions();
		}

	}
}
