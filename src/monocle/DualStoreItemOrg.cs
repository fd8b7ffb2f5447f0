/*
 * Fills a two-slot store panel, with a top and a bottom HalfStoreItemOrg handled independently.
 * Populate casts its parameter to DualStoreItemOrgParams. A slot is populated only when its
 * serialized reference, its store definition and the player service's visibility check all pass.
 * When the definition is missing or the player should not see it, that slot's game object is
 * deactivated instead. Each populated slot gets its own StoreItemOrgParams from
 * GetStoreItemParameters, which shares every service and callback but carries that slot's store
 * definition.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using UnityEngine.Purchasing;

namespace jalvabex.prirovex.monocle
{
    public class DualStoreItemOrg : MonoBehaviour, IViewOrganizer
    {
        [SerializeField] private HalfStoreItemOrg topStoreItemOrg;
        [SerializeField] private HalfStoreItemOrg bottomStoreItemOrg;

        /// <summary>
        /// Copies the shared services, purchase callback, deep-link ID and badge flag into a fresh
        /// object for each slot, so the top and bottom halves differ only in storeDefinitionInfo.
        /// </summary>
        protected StoreItemOrgParams GetStoreItemParameters(DualStoreItemOrgParams p, StoreDefinitionInfo sdi)
        {
            StoreItemOrgParams storeItemOrgParams = new StoreItemOrgParams();
            storeItemOrgParams.assetsMgtService = p.assetsMgtService;
            storeItemOrgParams.storePurchasingService = p.storePurchasingService;
            storeItemOrgParams.playerService = p.playerService;
            storeItemOrgParams.cardDefinitionService = p.cardDefinitionService;
            storeItemOrgParams.equipmentRulesService = p.equipmentRulesService;
            storeItemOrgParams.cardRulesService = p.cardRulesService;
            storeItemOrgParams.timeService = p.timeService;
            storeItemOrgParams.OnPurchaseItem = p.OnPurchaseItem;
            storeItemOrgParams.deepLinkItemID = p.deepLinkItemID;
            storeItemOrgParams.showBadge = p.showBadge;            
            storeItemOrgParams.storeDefinitionInfo = sdi;

            return storeItemOrgParams;
        }

        public void Populate(IViewOrganizerParameter p)
        {
            // The cast throws InvalidCastException if a different parameter type is passed.
            DualStoreItemOrgParams dualStoreItemOrgParams = (DualStoreItemOrgParams)p;
            
            if (topStoreItemOrg != null && dualStoreItemOrgParams.StoreDefinitionInfo1 != null && dualStoreItemOrgParams.playerService.ShouldPlayerSeeStoreItem(dualStoreItemOrgParams.StoreDefinitionInfo1))
            {
                topStoreItemOrg.Populate(GetStoreItemParameters(dualStoreItemOrgParams, dualStoreItemOrgParams.StoreDefinitionInfo1));                
            }
            else
            {
                // A hidden slot stays inactive, because Populate never calls SetActive(true) on
                // either half.
                topStoreItemOrg.gameObject.SetActive(false);
            }

            if (bottomStoreItemOrg != null && dualStoreItemOrgParams.StoreDefinitionInfo2 != null && dualStoreItemOrgParams.playerService.ShouldPlayerSeeStoreItem(dualStoreItemOrgParams.StoreDefinitionInfo2))
            {
                bottomStoreItemOrg.Populate(GetStoreItemParameters(dualStoreItemOrgParams, dualStoreItemOrgParams.StoreDefinitionInfo2));
            }
            else
            {
                bottomStoreItemOrg.gameObject.SetActive(false);
            }
        }
    }
}
