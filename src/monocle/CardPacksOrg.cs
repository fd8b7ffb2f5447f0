/*
 * Fills a scrolling list with one cell per visible item of the selected store. Populate picks the
 * store by currentSelectionIdx and clears the old cells. It skips items that reached their
 * lifetime purchase cap or that the player service hides. Items with native store products use the
 * IAP prefab, and all others use the plain prefab. IAP cells get their click handler here, while
 * plain cells receive the purchase callback and deep-link ID and handle taps themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle {
public class CardPacksOrg : MonoBehaviour, IStoreOrg {
	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private GameObject contentParent;
	[SerializeField] private GameObject storeItemPrefab;
	[SerializeField] private GameObject storeItemIAPPrefab;

	public StoreDefinitionListInfo storeInfo { get; set; }

	protected StoresListOrgParams parameters;

	public void Populate(jalvabex.prirovex.sharedcomponents.core.IViewOrganizerParameter p) {
		this.parameters = (StoresListOrgParams)p;
        // currentSelectionIdx must be a valid index into the list GetStores returns.
        this.storeInfo = this.parameters.storeDefinitionService.GetStores()[this.parameters.currentSelectionIdx];
		// Destroy takes effect at the end of the frame, so childCount stays fixed during this loop
		// and every old cell is removed; the old cells still exist until then.
		for (int i = 0; i < contentParent.transform.childCount; i++) {
			Destroy(contentParent.transform.GetChild(i).gameObject);
		}
        foreach (var si in this.storeInfo.itemsList) {
			// Each click listener captures its own item through this local copy.
			var thisSDI = si;
			// A null cap means unlimited purchases. With a cap of 1 and one lifetime purchase, 1
			// >= 1 and the item is skipped.
			if (si.maxLifetimePurchaseCount != null && this.parameters.playerService.GetNumberOfLifetimePurchases(si) >= si.maxLifetimePurchaseCount) {
				continue;
			}
			if (this.parameters.playerService.ShouldPlayerSeeStoreItem(thisSDI)) {
				// Items with at least one native store product are real-money purchases and get
				// the IAP prefab.
				if (thisSDI.nativeStoreProducts != null && thisSDI.nativeStoreProducts.Count > 0) {
                    var itemGO = GameObject.Instantiate(storeItemIAPPrefab) as GameObject;
                    itemGO.name = "storeItemIAPPrefab:" + thisSDI.itemName;
					itemGO.transform.SetParent(this.contentParent.transform);
                    // SetParent keeps the world scale by default, so the local scale is reset to
                    // one and the cell keeps its authored size.
                    itemGO.transform.localScale = Vector3.one;

					itemGO.GetComponent<Button>().onClick.AddListener(() =>
					{
						var spo = new StoreItemDetailsOrgParams();
						spo.assetsMgtService = this.parameters.assetsMgtService;
						spo.cardRulesService = this.parameters.cardRulesService;
                        spo.equipmentRulesService = this.parameters.equipmentRulesService;
                        spo.playerService = this.parameters.playerService;
                        spo.storePurchasingService = this.parameters.storePurchasingService;
						spo.storeInfo = thisSDI;
						// The click sound plays after the purchase callback returns;
						// OnPurchaseItem must be set for the tap to work.
						this.parameters.OnPurchaseItem(spo);

                        AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
					});

                    var iapOrg = itemGO.GetComponent<LargeStoreIAPItemOrg>();
                    // These parameters carry no deep-link ID and no purchase callback, because the
                    // listener added above handles the tap.
                    StoreItemOrgParams param = new StoreItemOrgParams();
                    param.assetsMgtService = this.parameters.assetsMgtService;
                    param.playerService = this.parameters.playerService;
                    param.cardDefinitionService = this.parameters.cardDefinitionService;
                    param.timeService = this.parameters.timeService;
                    param.storePurchasingService = this.parameters.storePurchasingService;
                    param.equipmentRulesService = this.parameters.equipmentRulesService;
                    param.cardRulesService = this.parameters.cardRulesService;
                    param.storeDefinitionInfo = si;

					iapOrg.Populate(param);
                }
				else {
					var itemGO = GameObject.Instantiate(storeItemPrefab) as GameObject;
                    itemGO.name = "storeItemPrefab:" + thisSDI.itemName;
					itemGO.transform.SetParent(this.contentParent.transform);
                    itemGO.transform.localScale = Vector3.one;
					
					StoreItemOrgParams param = new StoreItemOrgParams();
                    param.assetsMgtService = this.parameters.assetsMgtService;
                    param.playerService = this.parameters.playerService;
                    param.cardDefinitionService = this.parameters.cardDefinitionService;
                    param.timeService = this.parameters.timeService;
                    param.storePurchasingService = this.parameters.storePurchasingService;
                    param.equipmentRulesService = this.parameters.equipmentRulesService;
                    param.cardRulesService = this.parameters.cardRulesService;
                    param.storeDefinitionInfo = si;
					// Plain cells get the deep-link ID and the callback, so their Populate can
					// open a matching item and their own button can start the purchase.
					param.deepLinkItemID = this.parameters.deepLinkItemID;
					param.OnPurchaseItem = this.parameters.OnPurchaseItem;

					var largeOrg = itemGO.GetComponent<LargeStoreItemOrg>();
					largeOrg.Populate(param);
				}
			}
		}
	}
}

}
