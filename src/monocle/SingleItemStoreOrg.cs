/*
 * Lists the store at currentSelectionIdx in GetStores, with one large entry per item the player
 * should see. Populate destroys the previous entries. Then, for each visible item, it instantiates
 * storeItemPrefab under contentParent and populates that entry's LargeStoreItemOrg with the shared
 * services, the item, the deep link id and the purchase callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class SingleItemStoreOrg : MonoBehaviour, IStoreOrg
	{

		public StoreDefinitionListInfo storeInfo {get;set;}

		protected StoresListOrgParams parameters;

		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private GameObject contentParent;

		[SerializeField]
		private GameObject storeItemPrefab;

		public void Populate(IViewOrganizerParameter p)
		{
			parameters = (StoresListOrgParams)p;
			storeInfo = parameters.storeDefinitionService.GetStores()[parameters.currentSelectionIdx];

			// Destroy is deferred to the end of the frame, so the loop reaches every old child.
			for (int i=0; i<contentParent.transform.childCount; i++) {
				Destroy(contentParent.transform.GetChild (i).gameObject);
			}
			foreach (StoreDefinitionInfo storeItem in storeInfo.itemsList) {
				StoreDefinitionInfo storeItem_ = storeItem;
				// Hidden items get no entry, and entries follow the order of itemsList.
				if (parameters.playerService.ShouldPlayerSeeStoreItem(storeItem_)) {
					GameObject elem = GameObject.Instantiate(storeItemPrefab);
					// The item name in the object's name identifies the entry in the hierarchy.
					elem.name = "storeItemPrefab:" + storeItem_.itemName;
					elem.transform.SetParent(contentParent.transform);
					elem.transform.localScale = Vector3.one;
					StoreItemOrgParams service = new StoreItemOrgParams();
					service.assetsMgtService = parameters.assetsMgtService;
					service.playerService = parameters.playerService;
					service.timeService = parameters.timeService;
					service.cardDefinitionService = parameters.cardDefinitionService;
					service.storePurchasingService = parameters.storePurchasingService;
					service.equipmentRulesService = parameters.equipmentRulesService;
					service.cardRulesService = parameters.cardRulesService;
					service.storeDefinitionInfo = storeItem;
					service.deepLinkItemID = parameters.deepLinkItemID;
					service.OnPurchaseItem = parameters.OnPurchaseItem;
					LargeStoreItemOrg storeItemOrg = elem.GetComponent<LargeStoreItemOrg>();
					storeItemOrg.Populate(service);
				}
			}
		}

	}
}
