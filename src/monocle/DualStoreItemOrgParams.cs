/*
 * Holds the services, two store definitions, a badge flag, a purchase callback and a deep-link ID,
 * passed together to a view organizer's Populate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle {
public class DualStoreItemOrgParams : IViewOrganizerParameter {
    public MonocleAssetsManagementService assetsMgtService;
    public StorePurchasingService storePurchasingService;
    public PlayerService playerService;
    public CardDefinitionService cardDefinitionService;
    public EquipmentRulesService equipmentRulesService;
    public CardRulesService cardRulesService;
    public jalvabex.prirovex.sharedcomponents.core.TimeService timeService;

    public StoreDefinitionInfo StoreDefinitionInfo1;
    public StoreDefinitionInfo StoreDefinitionInfo2;
    /// <summary>
    /// Defaults to true, so the badge flag is on unless the caller clears it.
    /// </summary>
    public bool showBadge = true;

    public Action<StoreItemDetailsOrgParams> OnPurchaseItem;
    public string deepLinkItemID;
}

}
