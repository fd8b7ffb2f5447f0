/*
 * Large store tile that can be paid for with a coupon, a free ticket, a rewarded video or a
 * regular currency. PopulateCosts picks freeCost and premiumCost from today's cost options, giving
 * owned coupons priority, and loads the premium currency icon. UpdateItem reads those fields to
 * set the price, the timer text and the notification badge. OnButton and ShowDetails pass the
 * chosen premium cost and the displayed price to the OnPurchaseItem callback.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using UnityEngine.Purchasing;

namespace jalvabex.prirovex.monocle
{
    public class LargeStoreItemOrg : BaseStoreItemOrg
	{
        protected CostOptionInfo freeCost;
        protected CostOptionInfo premiumCost;

        protected override void UpdateItem()
        {
            base.UpdateItem();

            // If rewarded video, the case of using free ticket or paying with gems, extend refresh to include the pieces not in common behavior

            int notificationAmount = 0;

            if (parameters.playerService.ShouldPlayerSeeStoreItem(parameters.storeDefinitionInfo))
            {
                // This step is skipped when PopulateCosts found no premium cost, which leaves the
                // price label as it was.
                if (premiumCost != null)
                {
                    price.text = premiumCost.quantity.ToString("N0");
                    currency.enabled = true;
                }

                if (freeCost != null)
                {

                    InventoryStateInfo freeInventory = parameters.playerService.GetInventoryStateInfo(freeCost.currency);
                        switch (parameters.playerService.GetInventoryItemType1Status(freeCost.currency, parameters.storeDefinitionInfo.freeTicket))
                        {
                            // Free-ticket states match the half-size tile, except that timers are
                            // prefixed with "Time left:". Regeneration time is shown only when
                            // regenIntervalSeconds has a value.
                            case INVENTORY_ITEM_STATUS.PENDING_RESET:
                                TimeSpan timeSpanResetTime = parameters.timeService.GetTimeLeftTillNextReset(parameters.storeDefinitionInfo.freeTicket.resetHour);
                                timerLabel.text = "Time left: " + parameters.timeService.s.TimeSpanAsDisplayString(timeSpanResetTime, true);
                                ShowPriceGroup(true);
                                break;
                            case INVENTORY_ITEM_STATUS.REGENERATING:
                                if (parameters.storeDefinitionInfo.freeTicket.regenIntervalSeconds.HasValue)
                                {
                                    // The next regeneration time is the last recharge plus the
                                    // interval; for example, 09:30 plus 1800 seconds gives 10:00.
                                    DateTime regenTime = (freeInventory.lastRechargeTime.Value).Add(
                                        new TimeSpan(0, 0, (int)parameters.storeDefinitionInfo.freeTicket.regenIntervalSeconds.Value));
                                    TimeSpan timeSpanRegenTime = parameters.timeService.GetTimeLeftTillNextReset(regenTime);
                                    timerLabel.text = "Time left: " + parameters.timeService.s.TimeSpanAsDisplayString(timeSpanRegenTime, true);
                                    ShowPriceGroup(true);
                                }
                                break;
                            // A claimable free ticket hides the price group and adds one to the
                            // badge count.
                            case INVENTORY_ITEM_STATUS.AVAILABLE:
                            case INVENTORY_ITEM_STATUS.RESTING:
                                timerLabel.text = LocalizationManager.GetInstance().GetString("kLang_Store.FreeItem");
                                ShowPriceGroup(false);
                                notificationAmount++;
                                break;
                        }
                    }


                bool isVideo = false;
                // A rewarded-video cost hides the price group and button badge and clears the
                // timer text. Its availability still adds to the count, but the badge is set to 0
                // below for video items.
                if (premiumCost != null && MonocleGameConstants.ItemIsRewardedVideoAvailability(premiumCost.currency))
                {
                    isVideo = true;
                    ShowPriceGroup(false);
                    buttonBadge.gameObject.SetActive(false);

                    INVENTORY_ITEM_STATUS statusWatchVideo = parameters.playerService.GetInventoryItemType1Status(premiumCost.currency, parameters.storeDefinitionInfo.rewardedVideo.availability);

                    timerLabel.text = string.Empty;
                    switch(statusWatchVideo)
                    {
                        case INVENTORY_ITEM_STATUS.PENDING_RESET:
                        case INVENTORY_ITEM_STATUS.REGENERATING:
                            break;
                        case INVENTORY_ITEM_STATUS.AVAILABLE:
                        case INVENTORY_ITEM_STATUS.RESTING:
                            notificationAmount++;
                            break;
                    }
                }

                // Coupons are looked up by productID again here, matching the coupon-first choice
                // in PopulateCosts.
                int couponAmount = parameters.playerService.GetCouponItemAmount(parameters.storeDefinitionInfo.productID);

                if (couponAmount > 0)
                {
                    notificationAmount += couponAmount;

                    // The price label shows the combined count, not just the coupons: two coupons
                    // plus one claimable free ticket show 3.
                    price.text = notificationAmount.ToString("N0");
                    ShowPriceGroup(true);
                }

                // Video items always show a zero badge; other items show the accumulated count.
                // buttonBadge must be assigned for this tile.
                if (isVideo)
                    buttonBadge.SetValue(0, BadgeMode.COUNTER);
                else
                    buttonBadge.SetValue(notificationAmount, BadgeMode.COUNTER);
            }
        }

        protected override void PopulateCosts ()
		{
			int amountPurchasedToday = parameters.playerService.GetAmountPurchasedToday (parameters.storeDefinitionInfo);
			List<CostOptionInfo> costOptions = parameters.storeDefinitionInfo.GetCostOptions (amountPurchasedToday);

			// freeCost is the first option whose currency starts with FREE_TICKET, or null if
			// there is none.
			freeCost = costOptions.FirstOrDefault(c => c.currency.StartsWith("FREE_TICKET"));

            int couponAmount = parameters.playerService.GetCouponItemAmount(parameters.storeDefinitionInfo.productID);

            // If there is coupon amount, make that the priority purchase method
            if (couponAmount > 0)
            {
                // When coupons are owned, premiumCost becomes a synthetic option in the pack's
                // coupon currency, with a quantity equal to the coupon count (2 coupons give
                // quantity 2). This overrides every listed option.
                premiumCost = new CostOptionInfo();

                premiumCost.currency = MonocleGameConstants.GetStorePackCouponName(parameters.storeDefinitionInfo.productID);
                premiumCost.quantity = couponAmount;
            }
			else if (freeCost != null)
			{
				// Without coupons, premiumCost is the first option other than the free ticket. At
				// least one such option must exist, since First throws on an empty sequence.
				premiumCost = costOptions.Where (co => !co.Equals (freeCost)).ToList ().First ();
			}
			else if (costOptions.Count > 0)
			{
				// With neither coupons nor a free ticket, the first listed option is used.
				premiumCost = costOptions.First ();
			}

			if (currency != null && premiumCost != null)
			{
                currency.enabled = true;

                string errorMsg;
				AssetBundles.LoadedAssetBundle loadedAssetBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(
					parameters.playerService.GetAssetBundleNameForInventoryItem(premiumCost.currency), out errorMsg);

                // The currency sprite is null when the bundle is not loaded or does not contain
                // the named sprite.
                Sprite spriteAtlas = loadedAssetBundle != null ? loadedAssetBundle.m_AssetBundle.LoadAsset(parameters.playerService.GetIconNameForInventoryItem(premiumCost.currency), typeof(Sprite)) as Sprite : null;
                
                currency.sprite = spriteAtlas;


			}
		}

		public override void OnButton ()
		{
			// Details open only when parameters and a purchase callback both exist.
			if (parameters != null && parameters.OnPurchaseItem != null)
			{
				ShowDetails ();
			}
		}

		void ShowDetails ()
		{
			StoreItemDetailsOrgParams sipsp = new StoreItemDetailsOrgParams ();
			// premiumCost must be set here. The price passed on is the label text, which after a
			// coupon refresh holds the combined count.
			sipsp.currencyId = premiumCost.currency;
			sipsp.price = price.text;
			sipsp.quantity = premiumCost.quantity.ToString ("N0");
			sipsp.assetsMgtService = parameters.assetsMgtService;
			sipsp.cardRulesService = parameters.cardRulesService;
			sipsp.equipmentRulesService = parameters.equipmentRulesService;
			sipsp.OnPurchaseItem = parameters.OnPurchaseItem;

			sipsp.playerService = parameters.playerService;
			sipsp.storePurchasingService = parameters.storePurchasingService;
			sipsp.storeInfo = sdi;

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			parameters.OnPurchaseItem (sipsp);
		}
	}
}
