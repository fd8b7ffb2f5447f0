/*
 * Half-size store tile for items bought with in-game currency. PopulateCosts works out whether the
 * player's PvP tier locks the item, picks the first non-free-ticket cost option as premiumCost and
 * loads its currency icon. UpdateItem reads those fields to show either the locked text or the
 * premium price, along with free-ticket timer text and a notification badge. It then calls
 * UpdateState to apply the purchased or available look. OnButton forwards purchase details to the
 * OnPurchaseItem callback and hands over OnPurchaseSuccess, which reapplies UpdateState.
 */
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class HalfStoreItemOrg : BaseStoreItemOrg
    {
        protected CostOptionInfo freeCost;
        protected CostOptionInfo premiumCost;
        /// <summary>
        /// isLockedByPvpTier and lockedLocString are computed together in PopulateCosts. When the
        /// item is locked, the localized unlock message replaces the price.
        /// </summary>
        protected bool isLockedByPvpTier;
        protected string lockedLocString = string.Empty;
        /// <summary>
        /// Null when GetPvPTierForItem reports no requirement, and forwarded unchanged in the
        /// purchase details.
        /// </summary>
        protected int? requiredPvPTier;

        public Button purchasedButton;

        protected override void UpdateItem()
        {
            base.UpdateItem();

            int notificationAmount = 0;

            // Nothing on the tile changes when the player service says the item should not be
            // shown.
            if (parameters.playerService.ShouldPlayerSeeStoreItem(parameters.storeDefinitionInfo))
            {
                // The quantity badge shows only the first reward of the first loot-table entry,
                // and only when both levels are non-empty.
                if(quantityBadge != null && parameters.storeDefinitionInfo.lootTable != null && parameters.storeDefinitionInfo.lootTable.entries.Count > 0 && parameters.storeDefinitionInfo.lootTable.entries[0].Count > 0)
                    quantityBadge.SetValue(parameters.storeDefinitionInfo.lootTable.entries[0][0].itemQuantity);
                
                if (isLockedByPvpTier)
                {
                    price.text = lockedLocString;
                    currency.gameObject.SetActive(false);
                    // Returning here skips the free-ticket timer, the button badge and
                    // UpdateState, so a locked tile keeps whatever state those last had.
                    return;
                }
                else
                {
                    // N0 formats with group separators and no decimals, so under an English
                    // culture a quantity of 1500 shows as 1,500.
                    price.text = premiumCost.quantity.ToString("N0");
                    currency.gameObject.SetActive(true);

                    if (freeCost != null)
                    {
                        InventoryStateInfo freeInventory = parameters.playerService.GetInventoryStateInfo(freeCost.currency);
                        switch (parameters.playerService.GetInventoryItemType1Status(freeCost.currency, parameters.storeDefinitionInfo.freeTicket))
                        {
                            // PENDING_RESET counts down to the free ticket's reset hour and keeps
                            // the price visible.
                            case INVENTORY_ITEM_STATUS.PENDING_RESET:
                                TimeSpan timeSpanResetTime = parameters.timeService.GetTimeLeftTillNextReset(parameters.storeDefinitionInfo.freeTicket.resetHour);
                                timerLabel.text = "(" + parameters.timeService.s.TimeSpanAsDisplayString(timeSpanResetTime, true) + ")";
                                ShowPriceGroup(true);
                                break;
                            case INVENTORY_ITEM_STATUS.REGENERATING:
                                // The next regeneration time is the last recharge time plus
                                // regenIntervalSeconds. For example, a recharge at 10:00 with 3600
                                // seconds gives 11:00. Both values are read with .Value, so they
                                // must be set in this state.
                                DateTime regenTime = (freeInventory.lastRechargeTime.Value).Add(
                                    new TimeSpan(0, 0, (int)parameters.storeDefinitionInfo.freeTicket.regenIntervalSeconds.Value));
                                TimeSpan timeSpanRegenTime = parameters.timeService.GetTimeLeftTillNextReset(regenTime);
                                timerLabel.text = "(" + parameters.timeService.s.TimeSpanAsDisplayString(timeSpanRegenTime, true) + ")";
                                ShowPriceGroup(true);
                                break;
                            // An available or resting ticket is claimable: the label reads as
                            // free, the price group is hidden and one notification is counted for
                            // the badge.
                            case INVENTORY_ITEM_STATUS.AVAILABLE:
                            case INVENTORY_ITEM_STATUS.RESTING:
                                timerLabel.text = LocalizationManager.GetInstance().GetString("kLang_Store.FreeItem");
                                notificationAmount++;
                                ShowPriceGroup(false);
                                break;
                        }
                    }
                }

                if (buttonBadge != null)
                {
                    buttonBadge.SetValue(notificationAmount, BadgeMode.COUNTER);
                }

                UpdateState();
            }
        }

        protected void UpdateState()
        {
            Button thisButton = base.gameObject.GetComponent<Button>();

            // isAlreadyPurchased must have a value. A purchased item is dimmed to 40% alpha on its
            // price, name and quantity badge text and passed through Saturate(0.4f). Its button is
            // also disabled and the purchased marker is shown.
            if (parameters.storeDefinitionInfo.isAlreadyPurchased.Value == true)
            {
                thisButton.interactable = false;
                currency.gameObject.SetActive(false);

                if (buttonBadge != null)
                    buttonBadge.gameObject.SetActive(false);

                Color tempColor = price.color;
                tempColor.a = 0.4f;
                price.color = tempColor;

                tempColor = nameLabel.color;
                tempColor.a = 0.4f;
                nameLabel.color = tempColor;

                tempColor = quantityBadge.badgeTextLabelTmp.color;
                tempColor.a = 0.4f;
                quantityBadge.badgeTextLabelTmp.color = tempColor;

                Saturate(0.4f);

                if (purchasedButton)
                    purchasedButton.gameObject.SetActive(true);
            }
            else
            {
                // The available state reverses the button, currency and purchased-marker changes.
                // It shows the button badge only when showBadge is true.
                thisButton.interactable = true;
                currency.gameObject.SetActive(true);

                if (parameters.showBadge == true)
                {
                    if (buttonBadge != null)
                        buttonBadge.gameObject.SetActive(true);
                }
                else
                {
                    if (buttonBadge != null)
                        buttonBadge.gameObject.SetActive(false);
                }

                if (purchasedButton)
                    purchasedButton.gameObject.SetActive(false);
            }
        }

		protected override void PopulateCosts()
		{
            isLockedByPvpTier = false;
            requiredPvPTier = parameters.storeDefinitionInfo.GetPvPTierForItem();
            if (requiredPvPTier.HasValue)
            {
                int? required = requiredPvPTier;
                // The item is locked when the player's island PvP tier is below the requirement.
                // For a requirement of 3, the tier name key becomes kLang_PvP.TierName3, and that
                // name is inserted into the unlock message.
                if (parameters.playerService.GetPlayerIslandPvPTier() < required.GetValueOrDefault())
                {
                    isLockedByPvpTier = true;
                    string shipmentTier = LocalizationManager.GetInstance().GetString("kLang_PvP.TierName" + requiredPvPTier);
                    lockedLocString = LocalizationManager.GetInstance().GetString("kLang_Store.ShipmentUnlocksAt", new List<string>() {shipmentTier});
                }
            }


            int amountPurchasedToday = parameters.playerService.GetAmountPurchasedToday(parameters.storeDefinitionInfo);
            List<CostOptionInfo> costOptions = parameters.storeDefinitionInfo.GetCostOptions(amountPurchasedToday);

            premiumCost = null;
            // premiumCost is the first option whose currency does not start with FREE_TICKET. It
            // stays null if every option is a free ticket.
            foreach (var cost in costOptions)
            {
                if (!cost.currency.StartsWith("FREE_TICKET"))
                {
                    premiumCost = cost;
                    break;
                }
            }

            if (currency != null)
            {
                string errorMsg;
                AssetBundles.LoadedAssetBundle loadedAssetBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(
                    parameters.playerService.GetAssetBundleNameForInventoryItem(premiumCost.currency), out errorMsg);

                // The icon is null, which clears the currency image, when the currency's asset
                // bundle is not loaded or holds no matching sprite.
                Sprite spriteAtlas = loadedAssetBundle != null ? loadedAssetBundle.m_AssetBundle.LoadAsset(parameters.playerService.GetIconNameForInventoryItem(premiumCost.currency), typeof(Sprite)) as Sprite : null;

                currency.sprite = spriteAtlas;
            }
        }

        public override void OnButton()
        {
            // Clicks are ignored for items already purchased and for tiles without parameters or a
            // purchase callback.
            if (parameters != null && parameters.OnPurchaseItem != null && !parameters.storeDefinitionInfo.isAlreadyPurchased.Value)
            {
                StoreItemDetailsOrgParams sipsp = new StoreItemDetailsOrgParams();
                sipsp.assetsMgtService = parameters.assetsMgtService;
                sipsp.cardRulesService = parameters.cardRulesService;
                sipsp.equipmentRulesService = parameters.equipmentRulesService;
                sipsp.currencyId = premiumCost.currency;
                sipsp.price = price.text;
                sipsp.quantity = premiumCost.quantity.ToString("N0");
                sipsp.OnPurchaseItem = parameters.OnPurchaseItem;

                sipsp.playerService = parameters.playerService;
                sipsp.storePurchasingService = parameters.storePurchasingService;
                sipsp.storeInfo = sdi;
                sipsp.OnPurchaseSuccess = OnPurchaseSuccess;
                sipsp.requiredPvPTier = requiredPvPTier;

                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

                parameters.OnPurchaseItem(sipsp);
            }
        }

        protected void OnPurchaseSuccess(StoreDefinitionInfo sdi)
        {
            UpdateState();
        }
    }
}
