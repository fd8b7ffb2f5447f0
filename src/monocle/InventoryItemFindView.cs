/*
 * Builds a scrolling list of every place one inventory item can be obtained: store offers,
 * shipments, and missions from default campaigns or active events. Show clears the old rows and
 * stores its parameters. If a shipment refresh is needed, it shows a sync popup and waits for the
 * shipments callback; otherwise it calls that callback at once. The callback runs
 * PopulateForInventoryItem, which fills the header and calls the Add methods. Each Add method
 * instantiates one ItemLocationOrg row and records it with a sort key, and all rows are parented
 * into the list only after every one has been built.
 */
using System.Collections.Generic;
using System.Linq;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle {
    public class InventoryItemFindView : View, IGameComponent<ShowInventoryItemFindViewParams>, HideableGameComponent {

        [SerializeField] private ItemLocationOrg ItemLocationOrgPrefab;
        [SerializeField] private Transform contentParent;
        [SerializeField] private TextMeshProUGUI itemNameLabel;
        [SerializeField] private Image itemIconImage;
        [SerializeField] private CharacterCarouselItem characterCarouselItem;
        [SerializeField] private Image needsEquipmentBadge;

        [SerializeField] private ScrollRect scrollView;

        /// <summary>
        /// Show stores the parameters here because the shipments refresh can finish later, and
        /// OnGetAllShipmentsSuccess reads the item ID and quantity from this field rather than from
        /// an argument.
        /// </summary>
        private ShowInventoryItemFindViewParams currentShowInventoryItemFindViewParams;


        [Inject] public PlayerService playerService { get; set; }

        [Inject] public EventDefinitionsService eventDefinitionsService { get; set; }

        [Inject] public StoreDefinitionService storeDefinitionService { get; set; }

        [Inject] public CampaignsService campaignService { get; set; }

        [Inject] public CardRulesService cardRulesService { get; set; }

        [Inject] public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }

        [Inject] public ShowCampaignViewSignal<CampaignViewParams> showCampaignViewSignal { get; set; }

        [Inject] public ShowEventsViewSignal<EventsViewParams> showEventsViewSignal { get; set; }

        [Inject]
        public ShowSimulateMissionPopupViewSignal<SimulateMissionPopupViewParams> showSimulateMissionPopupViewSignal { get; set; }

        [Inject] public ShowShipmentsViewSignal<ShipmentsViewParams> showShipmentsViewSignal { get; set; }

        [Inject] public CardDefinitionService cardDefinitionService { get; set; }

        [Inject] public GetAllShipmentsSignal<GetAllShipmentsParams> getAllShipmentsSignal { get; set; }

        [Inject] public jalvabex.prirovex.sharedcomponents.popupmanager.ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        [Inject] public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject] public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject]
        public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams>
            showInventoryItemDetailsPopupViewSignal { get; set; }

        /// <summary>
        /// Holds each row created during the current populate, mapped to its SortOrder key; every
        /// key is a fresh instance, so Add never meets a duplicate, and the map is cleared at the
        /// start of each populate.
        /// </summary>
        Dictionary<ItemLocationOrg, int> newItemsMap = new Dictionary<ItemLocationOrg, int>();
        /// <summary>
        /// Holds the events that already have a row in this populate, so several missions of one
        /// event produce a single row.
        /// </summary>
        private List<EventDefinitionInfo> eventsShownList = new List<EventDefinitionInfo>();

        /// <summary>
        /// Rows are shown in ascending key order. Mission rows add their index in the mission list
        /// to a group base, and the wide gaps keep groups apart. For example, an unlocked normal
        /// mission at index 4 gets 1004, which is placed before a locked normal mission at index 0,
        /// which gets 3000.
        /// </summary>
        enum SortOrder {
            Store = 0,
            PvP = 1,
            Shipments = 2,
            UnlockedEventMission = 3,
            UnlockedNormalMission = 1000,
            UnlockedHardMission = 2000,
            LockedNormalMission = 3000,
            LockedEventMission = 4000,
            LockedHardMission = 5000
        }

        protected override void Awake() {
            base.Awake();
        }

        void Update() {
        }

        public virtual void Init() {
        }

        public void Show(ShowInventoryItemFindViewParams signalParams) {
            // Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
            // inside this loop and indexing by i reaches every old row.
            for (int i = 0 ; i < contentParent.transform.childCount ; i++) {
                GameObject.Destroy(contentParent.transform.GetChild(i).gameObject);
            }

            currentShowInventoryItemFindViewParams = signalParams;

            gameObject.SetActive(true);
            // On the refresh path, the popup stays visible until the success callback hides it.
            // The direct path also dispatches false through that same callback.
            if (storeDefinitionService.AnyShipmentsNeedRefresh()) {
                showServerSyncPopupSignal.Dispatch(true);
                GetAllShipmentsParams allSipmentsParams = new GetAllShipmentsParams();
                allSipmentsParams.successCallback = OnGetAllShipmentsSuccess;
                getAllShipmentsSignal.Dispatch(allSipmentsParams);
            }
            else {
                OnGetAllShipmentsSuccess();
            }
        }

        private void OnGetAllShipmentsSuccess() {
            PopulateForInventoryItem(currentShowInventoryItemFindViewParams.currentInventoryItemID, currentShowInventoryItemFindViewParams.currentItemQty);
            showServerSyncPopupSignal.Dispatch(false);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A null or empty ID returns before the header changes, so the list stays empty from
        /// Show's cleanup.
        /// </summary>
        public void PopulateForInventoryItem(string inventoryItemID, int itemQuantity) {
            if (string.IsNullOrEmpty(inventoryItemID)) {
                return;
            }

            playerService.SetFindItemData(inventoryItemID, itemQuantity);
            // For card and shard IDs, the second colon-separated segment is used as the card
            // definition ID, and the carousel item replaces the plain icon.
            if (MonocleGameConstants.ItemIsShard(inventoryItemID) || MonocleGameConstants.ItemIsCard(inventoryItemID)) {
                string[] itemParts = inventoryItemID.Split(':');
                string cardDefId = itemParts[1];
                CardDefinitionInfo cardDef = cardDefinitionService.GetCardDefinition(cardDefId);
                itemNameLabel.text = LocalizationManager.GetInstance().GetString(cardDef.GetLocKeyForName());
                characterCarouselItem.gameObject.SetActive(true);
                itemIconImage.gameObject.SetActive(false);
                characterCarouselItem.SetCardStateInfo(
                    assetsMgtService, cardRulesService, equipmentRulesService, cardDef, null, 0, true, true, false);
            }
            else {
                itemNameLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + inventoryItemID);
                characterCarouselItem.gameObject.SetActive(false);
                itemIconImage.gameObject.SetActive(true);
                // The badge is only set in this branch and is shown when the player service
                // reports that the player needs this item as equipment.
                needsEquipmentBadge.gameObject.SetActive(playerService.DoesPlayerNeedEquipment(inventoryItemID));
            }

            string iconName = playerService.GetIconNameForInventoryItem(inventoryItemID);
            MonocleAssetInfo iconAssetInfo;
            // The icon is looked up for every item type, but the sprite is only replaced when one
            // is found, so a missing icon leaves the previous sprite in place.
            Sprite itemSprite = assetsMgtService.GetIcon(iconName, out iconAssetInfo);
            if (itemSprite != null) {
                itemIconImage.sprite = itemSprite;
            }

            newItemsMap.Clear();
            eventsShownList.Clear();

            // All matching store offers are combined into a single row, while each shipment store
            // below gets its own row.
            List<StoreDefinitionInfo> storeItems = storeDefinitionService.GetStoreItemsContainingItem(inventoryItemID);
            if (storeItems != null && storeItems.Count > 0) {
                AddItemLocationForStore(storeItems);
            }

            List<StoreDefinitionListInfo> shipmentsList = storeDefinitionService.GetShipmentsContainingItem(inventoryItemID);
            foreach (StoreDefinitionListInfo shipmentsStore in shipmentsList) {
                AddItemLocationForShipments(shipmentsStore);
            }

            // The missions are copied into a list so each mission's position can be passed as the
            // tiebreaker within its sort group.
            List<MissionDefinitionInfo> missionsList = campaignService.GetMissionsContainingItem(inventoryItemID).ToList();

            for (int i = 0 ; i < missionsList.Count ; i++) {
                MissionDefinitionInfo mish = missionsList[i];
                Debug.Log("PopulateForInventoryItem:" + mish.id);
                AddItemLocationForMission(mish, i);
            }

            List<KeyValuePair<ItemLocationOrg, int>> newItemsList = newItemsMap.ToList();
            // This sorts by key only. Rows are reparented in the sorted order, and SetParent
            // appends each row as the last child, so the sibling order follows the sort.
            newItemsList.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));
            for (int i = 0 ; i < newItemsList.Count ; i++) {
                newItemsList[i].Key.transform.SetParent(contentParent);
                // SetParent keeps the world scale by default, so the local scale is reset to one
                // after reparenting.
                newItemsList[i].Key.transform.localScale = Vector3.one;
            }

            // The scroll position returns to the start so the lowest-keyed row, usually the store,
            // is visible.
            scrollView.horizontalNormalizedPosition = 0;
        }

        public void AddItemLocationForShipments(StoreDefinitionListInfo shipmentsStore) {
            ItemLocationOrg itemLocation = GameObject.Instantiate(ItemLocationOrgPrefab);
            itemLocation.SetParentView(this);
            itemLocation.PopulateForShipments(shipmentsStore);
            newItemsMap.Add(itemLocation, (int) SortOrder.Shipments);
        }

        public void AddItemLocationForStore(List<StoreDefinitionInfo> items) {
            ItemLocationOrg itemLocation = GameObject.Instantiate(ItemLocationOrgPrefab);
            itemLocation.SetParentView(this);
            itemLocation.PopulateForStoreItem(items);
            newItemsMap.Add(itemLocation, (int) SortOrder.Store);
        }

        /// <summary>
        /// Default-campaign use is checked first, so such a mission never appears as an event row.
        /// A mission in neither a default campaign nor an event adds nothing.
        /// </summary>
        public void AddItemLocationForMission(MissionDefinitionInfo mish, int missionIndex) {
            if (campaignService.IsMissionUsedByDefaultCampaigns(mish.id)) {
                ItemLocationOrg itemLocation = GameObject.Instantiate(ItemLocationOrgPrefab);
                itemLocation.SetParentView(this);
                itemLocation.PopulateForDefaultMissionItem(mish);
                SectorDefinitionInfo sectDef = campaignService.GetSectorInfo(mish.sectorID);
                CampaignDefinitionInfo campaign = campaignService.GetCampaign(sectDef.campaignID);
                MissionStateInfo missionState = playerService.GetMission(mish.id);
                // An existing player mission state counts as unlocked. A campaign with a non-empty
                // nextDifficulty is treated as normal, and one without is treated as hard. For
                // example, index 3 with no state and an empty nextDifficulty gets 5003.
                if (missionState != null) {
                    //if next difficulty is not empty, then is normal mission
                    if (!string.IsNullOrEmpty(campaign.nextDifficulty)) {
                        newItemsMap.Add(itemLocation, (int) SortOrder.UnlockedNormalMission + missionIndex);
                    }
                    else {
                        newItemsMap.Add(itemLocation, (int) SortOrder.UnlockedHardMission + missionIndex);
                    }
                }
                else {
                    if (!string.IsNullOrEmpty(campaign.nextDifficulty)) {
                        newItemsMap.Add(itemLocation, (int) SortOrder.LockedNormalMission + missionIndex);
                    }
                    else {
                        newItemsMap.Add(itemLocation, (int) SortOrder.LockedHardMission + missionIndex);
                    }
                }
            }
            else if (eventDefinitionsService.IsMissionUsedByEvent(mish.id)) {
                // Only an active event yields a row; a null result adds nothing. The key uses the
                // index of the first mission seen for that event.
                EventDefinitionInfo eventDef = eventDefinitionsService.GetActiveEventUsingMission(mish.id);
                if (eventDef != null && !eventsShownList.Contains(eventDef)) {
                    ItemLocationOrg itemLocation = GameObject.Instantiate(ItemLocationOrgPrefab);
                    itemLocation.SetParentView(this);
                    itemLocation.PopulateForEventMissionItem(eventDef);
                    //determine locked or unlocked
                    if (!eventDefinitionsService.IsMissionLockedByEvent(mish.id)) {
                        newItemsMap.Add(itemLocation, (int) SortOrder.UnlockedEventMission + missionIndex);
                    }
                    else {
                        newItemsMap.Add(itemLocation, (int) SortOrder.LockedEventMission + missionIndex);
                    }

                    eventsShownList.Add(eventDef);
                }
            }
        }

        /// <summary>
        /// Hides the panel and returns true to the caller.
        /// </summary>
        public bool OnNavBackButtonTriggered() {
            this.Hide();
            return true;
        }

        public void OnPlayerModelUpdated() {
        }
    }
}
