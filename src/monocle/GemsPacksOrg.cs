/*
 * Builds a scrollable list of in-app purchase packs for the store chosen by currentSelectionIdx.
 * Populate first clears the existing children of contentParent. It then instantiates
 * storeItemPrefab for each item whose store product and metadata resolve, parents it under
 * contentParent and fills its LargeStoreIAPItemOrg with a StoreItemOrgParams. Each instance's
 * Button is wired to pass a StoreItemDetailsOrgParams for that item to the OnPurchaseItem callback
 * and to play a navigation click.
 */
using jalvabex.prirovex.sharedcomponents.audiomanager;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine.Purchasing;

namespace jalvabex.prirovex.monocle
{
    public class GemsPacksOrg : MonoBehaviour, IStoreOrg
    {
        [SerializeField] public ScrollRect scrollRect;
        [SerializeField] public GameObject contentParent;
        [SerializeField] public GameObject storeItemPrefab;

        protected StoresListOrgParams parameters;
        public StoreDefinitionListInfo storeInfo { get; set; }

        public void Populate(IViewOrganizerParameter p)
        {
            parameters = (StoresListOrgParams)p;
            // GetStores() is indexed directly, so currentSelectionIdx must be within the range of
            // the returned list.
            storeInfo = parameters.storeDefinitionService.GetStores()[parameters.currentSelectionIdx];

            // Destroy is deferred until the end of the frame, so the children stay in place while
            // this index-based loop runs and each one is visited.
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }


            foreach (var sdi in storeInfo.itemsList)
            {
                StoreDefinitionInfo thisSDI = sdi;

                Product product =
                parameters.storePurchasingService.GetProductByProductID(sdi.productID);
                // Items without a resolved product or metadata are skipped entirely, so no row is
                // created for them.
                if (product == null || product.metadata == null) continue;

                GameObject item = Instantiate(storeItemPrefab);
                item.name = "storeItemPrefab:" + thisSDI.itemName;
                item.transform.SetParent(contentParent.transform);
                // The scale is reset after reparenting because SetParent keeps world scale by
                // default and would otherwise change localScale to match the parent.
                item.transform.localScale = Vector3.one;
                Button currentButton = item.GetComponent<Button>();
                // The listener captures thisSDI, so each button reports the item it was created
                // for.
                currentButton.onClick.AddListener(() =>
                {
                    StoreItemDetailsOrgParams detailsParams = new StoreItemDetailsOrgParams();
                    detailsParams.assetsMgtService = parameters.assetsMgtService;
                    detailsParams.cardRulesService = parameters.cardRulesService;
                    detailsParams.equipmentRulesService = parameters.equipmentRulesService;

                    detailsParams.playerService = parameters.playerService;
                    detailsParams.storePurchasingService = parameters.storePurchasingService;
                    detailsParams.storeInfo = thisSDI;

                    parameters.OnPurchaseItem(detailsParams);
                    AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
                });

                LargeStoreIAPItemOrg storeItemOrg = item.GetComponent<LargeStoreIAPItemOrg>();

                StoreItemOrgParams p_ = new StoreItemOrgParams();
                p_.assetsMgtService = parameters.assetsMgtService;
                p_.playerService = parameters.playerService;
                p_.cardDefinitionService = parameters.cardDefinitionService;
                p_.timeService = parameters.timeService;
                p_.storePurchasingService = parameters.storePurchasingService;
                p_.equipmentRulesService = parameters.equipmentRulesService;
                p_.cardRulesService = parameters.cardRulesService;
                p_.storeDefinitionInfo = sdi;

                storeItemOrg.Populate(p_);
            }
        }
    }
}
