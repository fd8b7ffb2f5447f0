/*
 * Bundles the services, the item definition, the purchase callback, the deep-link item id and the
 * badge flag that a store item organizer receives as its IViewOrganizerParameter.
 */
using System;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class StoreItemOrgParams : IViewOrganizerParameter
    {
		public MonocleAssetsManagementService assetsMgtService;
		public StorePurchasingService storePurchasingService;
		public PlayerService playerService;
		public TimeService timeService;
		public CardDefinitionService cardDefinitionService;
		public CardRulesService cardRulesService;
        public EquipmentRulesService equipmentRulesService;
		public StoreDefinitionInfo storeDefinitionInfo;
        public Action<StoreItemDetailsOrgParams> OnPurchaseItem;
        public string deepLinkItemID;
        public bool showBadge;
    }
}
