/*
 * Fills one "where to find this item" row for InventoryItemFindView. Each Populate method picks a
 * layout: a text panel for PvP, store, shipments or events, or a mission panel with stars, a lock
 * state and reward tiles. Each Populate method also records which target the row points at. The
 * Go, Simulate and Battle handlers read those recorded targets and dispatch navigation signals
 * owned by the parent view. The parent also supplies the player, campaign, asset and card
 * services, so SetParentView must be called first.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class ItemLocationOrg : MonoBehaviour
    {
        /// <summary>
        /// Text panel used by the PvP, store, shipments and event layouts; the mission layout hides
        /// it and shows missionPanel instead.
        /// </summary>
        [SerializeField]
        private GameObject fillTextPanel;

        [SerializeField]
        private TextMeshProUGUI fillTextLabel;

        [SerializeField]
        private Button goButton;

        [SerializeField]
        private TextMeshProUGUI goButtonLabel;

        [SerializeField]
        private GameObject missionPanel;

        [SerializeField]
        private TextMeshProUGUI missionNameLabel;

        [SerializeField]
        private MissionStarOrg missionStarOrg;

        [SerializeField]
        private Image lockedImage;

        [SerializeField]
        private TextMeshProUGUI lockedLabel;

        [SerializeField]
        private Button simulateButton;

        [SerializeField]
        private TextMeshProUGUI simulateButtonLabel;

        [SerializeField]
        private Button battleButton;

        [SerializeField]
        private TextMeshProUGUI battleButtonLabel;

        [SerializeField]
        private GameObject missionRewardsPanel;

        [SerializeField]
        private Transform rewardsPanelContentParent;

        [SerializeField]
        private SimulateRewardsItemOrg simulateRewardsItemOrgPrefab;

        /// <summary>
        /// Supplies the services and signals used by the mission layout and by every button handler
        /// that dispatches. Without it, those calls hit a null reference.
        /// </summary>
        private InventoryItemFindView parentInventoryItemFindView;

        /// <summary>
        /// Each Populate method leaves at most one of storeItem, shipmentsStore and
        /// eventDefinitionInfo set. OnGoButton checks them in that order to choose a destination.
        /// </summary>
        private StoreDefinitionInfo storeItem;

        private MissionDefinitionInfo missionDefinitionInfo;

        private StoreDefinitionListInfo shipmentsStore;

        private EventDefinitionInfo eventDefinitionInfo;

        public void SetParentView(InventoryItemFindView parent)
        {
            parentInventoryItemFindView = parent;
        }

        /// <summary>
        /// PvP layout: with every target cleared, OnGoButton dispatches nothing for this row.
        /// </summary>
        public void PopulateForPvP()
        {
            storeItem = null;
            missionDefinitionInfo = null;
            eventDefinitionInfo = null;
            shipmentsStore = null;
            missionRewardsPanel.SetActive(value: false);
            missionPanel.SetActive(value: false);
            fillTextPanel.SetActive(value: true);
            fillTextLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.AvalablePvP");
            goButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.Go");
        }

        public void PopulateForShipments(StoreDefinitionListInfo item)
        {
            storeItem = null;
            missionDefinitionInfo = null;
            eventDefinitionInfo = null;
            shipmentsStore = item;
            missionRewardsPanel.SetActive(value: false);
            missionPanel.SetActive(value: false);
            fillTextPanel.SetActive(value: true);
            fillTextLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.AvalableStore");
            TextMeshProUGUI obj = fillTextLabel;
            // Appends the localized store list name on a new line under the generic heading.
            obj.text = obj.text + "\n" + LocalizationManager.GetInstance().GetString(shipmentsStore.listName);
            goButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.Go");
        }

        /// <summary>
        /// Requires a non-empty list, since items[0] throws on an empty one. Only the first entry
        /// drives OnGoButton, while every entry's name is listed, one per line.
        /// </summary>
        public void PopulateForStoreItem(List<StoreDefinitionInfo> items)
        {
            storeItem = items[0];
            missionDefinitionInfo = null;
            eventDefinitionInfo = null;
            shipmentsStore = null;
            missionRewardsPanel.SetActive(value: false);
            missionPanel.SetActive(value: false);
            fillTextPanel.SetActive(value: true);
            fillTextLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.AvalableStore");
            foreach (StoreDefinitionInfo item in items)
            {
                TextMeshProUGUI obj = fillTextLabel;
                obj.text = obj.text + "\n" + LocalizationManager.GetInstance().GetString(item.itemName);
            }
            goButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.Go");
        }

        /// <summary>
        /// Mission layout: shows stars and rewards when prerequisites are met. Otherwise it shows
        /// the lock image and label, hides both action buttons and zeroes the stars. The mission
        /// name and button labels at the end are set in either case.
        /// </summary>
        public void PopulateForDefaultMissionItem(MissionDefinitionInfo mish)
        {
            storeItem = null;
            missionDefinitionInfo = mish;
            eventDefinitionInfo = null;
            fillTextPanel.SetActive(value: false);
            missionPanel.SetActive(value: true);
            // May be null when the player has no state for this mission; that case is handled
            // below by showing zero stars.
            MissionStateInfo mission = parentInventoryItemFindView.playerService.GetMission(missionDefinitionInfo.id);
            bool flag = parentInventoryItemFindView.playerService.MissionPrerequisitesAreMet(missionDefinitionInfo.id);
            if (!flag)
            {
                lockedLabel.enabled = true;
                lockedLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.BattleLocked");
                lockedImage.gameObject.SetActive(value: true);
                simulateButton.gameObject.SetActive(value: false);
                battleButton.gameObject.SetActive(value: false);
                missionStarOrg.SetStarLevel(0);
                missionRewardsPanel.SetActive(value: false);
            }
            else
            {
                lockedLabel.enabled = false;
                lockedImage.gameObject.SetActive(value: false);
                simulateButton.gameObject.SetActive(value: true);
                battleButton.gameObject.SetActive(value: true);
                if (mission != null)
                {
                    // Simulate is enabled only from three stars: 2 stars leaves it disabled, 3
                    // enables it. With no mission state it stays disabled.
                    simulateButton.interactable = mission.stars >= 3;
                    missionStarOrg.SetStarLevel(mission.stars);
                }
                else
                {
                    missionStarOrg.SetStarLevel(0);
                    simulateButton.interactable = false;
                }
                missionRewardsPanel.SetActive(value: true);
                // Destroy takes effect at the end of the frame, so childCount does not shrink
                // while this loop runs and every old reward tile is removed before new ones are
                // added.
                for (int i = 0; i < rewardsPanelContentParent.transform.childCount; i++)
                {
                    UnityEngine.Object.Destroy(rewardsPanelContentParent.transform.GetChild(i).gameObject);
                }
                List<LootTableEntryInfo> rewardLootEntriesForMission = parentInventoryItemFindView.campaignService.GetRewardLootEntriesForMission(mish.id);
                foreach (LootTableEntryInfo lootTableEntryInfo in rewardLootEntriesForMission)
                {
                    if (lootTableEntryInfo.itemName.Equals("None"))
                    {
                        continue;
                    }
                    SimulateRewardsItemOrg simulateRewardsItemOrg = UnityEngine.Object.Instantiate(simulateRewardsItemOrgPrefab, rewardsPanelContentParent);
                    RewardsItemOrgParams rewardsItemParams = new RewardsItemOrgParams
                    {
                        assetsMgtService = parentInventoryItemFindView.assetsMgtService,
                        cardDefinitionService = parentInventoryItemFindView.cardDefinitionService,
                        itemName = lootTableEntryInfo.itemName,
                        itemQuantity = lootTableEntryInfo.itemQuantity,
                        playerService = parentInventoryItemFindView.playerService,
                        buttonCallback = OnItemSelected,
                        showFindPanel = false
                    };
                    simulateRewardsItemOrg.Populate(rewardsItemParams);
                    simulateRewardsItemOrg.gameObject.SetActive(value: true);
                }
            }
            missionNameLabel.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(mish));
            simulateButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.Simulate");
            battleButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.Battle");
        }

        /// <summary>
        /// Opens the item details popup for a reward's item name through the parent view's signal.
        /// </summary>
        public void OnItemSelected(string itemName)
        {
            ShowInventoryItemDetailsParams viewParams = new ShowInventoryItemDetailsParams
            {
                itemId = itemName
            };
            parentInventoryItemFindView.showInventoryItemDetailsPopupViewSignal.Dispatch(viewParams);
        }

        public void PopulateForEventMissionItem(EventDefinitionInfo edi)
        {
            storeItem = null;
            missionDefinitionInfo = null;
            eventDefinitionInfo = edi;
            shipmentsStore = null;
            missionRewardsPanel.SetActive(value: false);
            missionPanel.SetActive(value: false);
            fillTextPanel.SetActive(value: true);
            fillTextLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.AvalableEvent");
            TextMeshProUGUI obj = fillTextLabel;
            // The second line is the campaign name, found through the event's campaignID.
            obj.text = obj.text + "\n" + LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaign(eventDefinitionInfo.campaignID));
            goButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.Go");
        }

        /// <summary>
        /// Dispatches to the first target found. A store item with a non-empty productID opens the
        /// store. Otherwise a shipments list with a non-empty id opens shipments. Otherwise an
        /// event opens the events view with that event as its deeplink. With none set, only the log
        /// line runs.
        /// </summary>
        public void OnGoButton()
        {
            Debug.Log("ItemLocationOrg:OnGoButton");
            if (storeItem != null && !string.IsNullOrEmpty(storeItem.productID))
            {
                StoreViewParams viewParams = new StoreViewParams(true, null, null);
                parentInventoryItemFindView.showStoreSignal.Dispatch(viewParams);
            }
            else if (shipmentsStore != null && !string.IsNullOrEmpty(shipmentsStore.id))
            {
                ShipmentsViewParams viewParams2 = new ShipmentsViewParams(shipmentsStore.id, null);
                parentInventoryItemFindView.showShipmentsViewSignal.Dispatch(viewParams2);
            }
            else if (eventDefinitionInfo != null)
            {
                EventsViewParams viewParams3 = new EventsViewParams
                {
                    deeplinkEventDefinitionInfo = eventDefinitionInfo
                };
                parentInventoryItemFindView.showEventsViewSignal.Dispatch(viewParams3);
            }
        }

        public void OnSimulateButton()
        {
            Debug.Log("ItemLocationOrg:OnSimulateButton");
            // Set only by the mission layout, so on other layouts this button does nothing; the
            // popup receives the mission definition.
            if (missionDefinitionInfo != null)
            {
                SimulateMissionPopupViewParams viewParams = new SimulateMissionPopupViewParams
                {
                    missionDefinitionInfo = missionDefinitionInfo
                };
                parentInventoryItemFindView.showSimulateMissionPopupViewSignal.Dispatch(viewParams);
            }
        }

        public void OnBattleButton()
        {
            Debug.Log("ItemLocationOrg:OnBattleButton");
            // Only missions used by a default campaign open the campaign view, positioned at the
            // mission's campaign, sector and id; other missions do nothing.
            if (missionDefinitionInfo != null && parentInventoryItemFindView.campaignService.IsMissionUsedByDefaultCampaigns(missionDefinitionInfo.id))
            {
                string id = parentInventoryItemFindView.campaignService.GetCampaignForMission(missionDefinitionInfo.id).id;
                CampaignViewParams viewParams = new CampaignViewParams
                {
                    campaignID = id,
                    sectorID = missionDefinitionInfo.sectorID,
                    missionID = missionDefinitionInfo.id
                };
                parentInventoryItemFindView.showCampaignViewSignal.Dispatch(viewParams);
            }
        }
    }
}
