/*
 * Builds a tabbed store screen. Populate clears the old tabs and panels, then, for each visible
 * store in the subclass's GetStore list, adds a tab button to filtersGroup and a panel
 * instantiated from storePanelsPrefabs under storePanelsContainer. Tabs and panels are appended
 * together, so a tab's index matches its panel's index in storePanels, while the index passed to
 * PopulateStorePanel counts every store. One tab is then selected (the deep-link match, else the
 * user's last pick, else 0) and only its panel stays active. OnTabSelected switches panels and
 * remembers the choice across rebuilds until ClearPreviousSelectedTab resets it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Subclasses supply only the store list through GetStore; most other steps are virtual.
	/// </summary>
	public abstract class BaseStoresContainerOrg : MonoBehaviour, IViewOrganizer
	{
		[SerializeField]
        public MonocleButtonGroup			filtersGroup;
		[SerializeField]
		public GameObject 					tabPrefab;
		[SerializeField]
		public GameObject 					tabsSelector;
		[SerializeField]
		public GameObject 					storePanelsContainer;
        [SerializeField]
        public StringGameObjectDictionary   storePanelsPrefabs = SerializableDictionary<string, GameObject>.New<StringGameObjectDictionary>();
        
        /// <summary>
        /// Panels for visible stores only, in tab order; reused across Populate calls, and its
        /// Count is the index the next panel will get.
        /// </summary>
        protected List<GameObject>  storePanels;

        protected StoresListOrgParams parameters;

        /// <summary>
        /// Recreated on each Populate; gets one true entry per panel whose prefab has an IStoreOrg
        /// component.
        /// </summary>
        protected List<bool> storePanelInitialized;
        /// <summary>
        /// -1 until PopulateStoreCollection records the index of the panel being shown.
        /// </summary>
        protected int currentSelectionIdx = -1;
        /// <summary>
        /// The last tab picked through OnTabSelected; it survives Populate so a rebuilt screen
        /// reopens on it, and -1 means no pick.
        /// </summary>
        protected int previousSelectedTab = -1;

        public virtual void Populate(IViewOrganizerParameter p)
        {
            // The cast throws InvalidCastException for any other parameter type.
            this.parameters = (StoresListOrgParams)p;
            
            this.currentSelectionIdx = -1;
            this.storePanelInitialized = new List<bool>();
            
            // clean the UI - an extra precaution as those elements should be already destroyed
            for (var i = 0; i < this.tabsSelector.transform.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount stays constant
                // during this loop and every index stays valid.
                Destroy(tabsSelector.transform.GetChild(i).gameObject);
            }
			
            for (var i = 0; i < this.storePanelsContainer.transform.childCount; i++)
            {
                Destroy(storePanelsContainer.transform.GetChild(i).gameObject);
            }

			// Emptied before new tabs are added, so item indices start again at 0 alongside
			// storePanels.
			filtersGroup.Clear();
            
			if(storePanels == null)
            	storePanels = new List<GameObject>();
			else
				storePanels.Clear();
            
            // -1 means no deep-link target yet; otherwise it holds the storePanels index of the
            // tab to open.
            var forcedTabIndex = -1;

            for (var i = 0; i < this.GetStore().Count; i++)
            {
                var store = this.GetStore()[i];
                // An unset visibility flag reads as false here and the HasValue check below hides
                // the store.
                var storeVisible = store.storeVisible.GetValueOrDefault();

                // The gem store's flag value is replaced by game configuration, but the flag must
                // still be set to pass the HasValue test.
                if (store.id.Equals("gemStore"))
                {
                    storeVisible = this.parameters.gameConfigurationService.IsGemsPurchaseEnabled();
                }

                if (store.storeVisible.HasValue && storeVisible)
                {
                    var tabGO = (GameObject)Instantiate(this.tabPrefab);
                    tabGO.transform.SetParent(this.tabsSelector.transform);
                    tabGO.transform.localScale = Vector3.one;

                    var variant = tabGO.GetComponent<MonocleButtonGroupItem>();
                    if (variant != null)
                    {
						this.filtersGroup.AddNewButtonGroupItem(variant);
                        // A visible store with no storeEnabled value throws here, because reading
                        // Value on an empty nullable throws InvalidOperationException.
                        variant.SetInteractable(store.storeEnabled.Value);
                        variant.SetText(LocalizationManager.GetInstance().GetString(store.listName));
                        // The badge shows the count of free items that StoreDefinitionService
                        // finds in this store.
                        variant.SetBadgeValue(this.parameters.storeDefinitionService.CountFreeItems(store));

                        foreach (var itemInfo in store.itemsList)
                        {
                            // Every matching item reassigns the index, so a later item match
                            // overrides an earlier one.
                            if (itemInfo.productID.Equals(parameters.deepLinkItemID))
                            {
                                // Tabs and panels count only visible stores, so the index of the
                                // panel about to be added is used.
                                forcedTabIndex = this.storePanels.Count;
                            }
                        }
                        
                        // Item matches win over store-id matches: this test only runs while
                        // nothing has matched, and a later item match overwrites it.
                        if (forcedTabIndex == -1 && store.id == parameters.deepLinkItemID)
                        {
                            forcedTabIndex = this.storePanels.Count;
                        }

                        // Passes the index into the full store list, not the tab index, because
                        // PopulateStorePanel reads GetStore()[idx].
                        this.PopulateStorePanel(i);
                    }
                }
            }
            
            // Example: with no deep-link match and previousSelectedTab 2, tab 2 opens; after
            // ClearPreviousSelectedTab, tab 0 opens.
            if (forcedTabIndex == -1)
            {
                forcedTabIndex = 0;
                if (previousSelectedTab != -1)
                {
                    forcedTabIndex = previousSelectedTab;
                }
            }
            filtersGroup.SetSelection(forcedTabIndex);
            
            filtersGroup.OnButtonGroupItemSelected = this.OnTabSelected;
            
            // The first panel is shown by this direct call rather than through OnTabSelected, so
            // no tab sound plays.
            PopulateStoreCollection(forcedTabIndex);
        }

        /// <summary>
        /// Makes the next Populate fall back to a deep-link match or to tab 0.
        /// </summary>
        public void ClearPreviousSelectedTab()
        {
            previousSelectedTab = -1;
        }

        /// <summary>
        /// Instantiates the prefab for storeId under storePanelsContainer, resets its scale,
        /// position and size, and checks it; a missing prefab map, id or IStoreOrg component throws
        /// instead of returning null.
        /// </summary>
        protected virtual GameObject CreatePanelOrg(string storeId)
        {
            if (this.storePanelsPrefabs == null)
                throw new Exception("store prefabs undefined");

            if (!this.storePanelsPrefabs.dictionary.ContainsKey(storeId))
                throw new Exception("Can't find store prefab for " + storeId);

            var storePanelGO = (GameObject)Instantiate(this.storePanelsPrefabs.dictionary[storeId]);
            storePanelGO.transform.SetParent(this.storePanelsContainer.transform);
            storePanelGO.transform.localScale = Vector3.one;
            storePanelGO.transform.localPosition = Vector3.zero;
            (storePanelGO.transform as RectTransform).sizeDelta = Vector2.zero;
            
            // check the instance has a store
            var storePanel = storePanelGO.GetComponent<IStoreOrg>();
            if (storePanel == null)
                throw new Exception("The store prefab for " + storeId + " is invalid. It does not contain a IStoreOrg component.");

            return storePanelGO;
        }

        /// <summary>
        /// Populate calls this on every loop step, so it should return the same list each time.
        /// </summary>
        protected abstract List<StoreDefinitionListInfo> GetStore();

        protected virtual void PopulateStoreCollection(int selectionIndex)
        {
            this.currentSelectionIdx = selectionIndex;
            this.EnableStorePanel(selectionIndex);
        }

        /// <summary>
        /// Creates the panel for GetStore()[idx], appends it to storePanels at the current tab
        /// index and populates it.
        /// </summary>
        protected virtual void PopulateStorePanel(int idx)
        {
            var storePanelGO = this.CreatePanelOrg(this.GetStore()[idx].id);
            this.storePanels.Add(storePanelGO);

            var storePanel = storePanelGO.GetComponent<IStoreOrg>();
            if (storePanel != null)
            {
                // parameters is one object shared by every panel, so the store index is written
                // just before each Populate call; after the loop it holds the last visible store's
                // index.
                this.parameters.currentSelectionIdx = idx;
                storePanel.Populate(this.parameters);
                
                this.storePanelInitialized.Add(true);
            }
        }
        
        /// <summary>
        /// Activates the panel at idx and deactivates every other panel; an idx that matches no
        /// panel, such as -1, hides them all.
        /// </summary>
        protected virtual void EnableStorePanel(int idx)
        {
            if (this.storePanels != null)
            {
                for (var i = 0; i < this.storePanels.Count; i++)
                {
                    if (i == idx)
                    {
                        this.storePanels[i].SetActive(true);
                    } else
                    {
                        this.storePanels[i].SetActive(false);
                    }
                }
            }
            
        }

        public virtual void OnTabSelected(int index)
        {
            if (parameters.ftueManagerService.IsInMandatoryFlowPhase())
            {
                FtueSequenceStepHighlight.HighlightElements highlightedElement = parameters.ftueManagerService.GetHighlightedElement();
                // While any highlight other than None is active, FtuePack included, only tab 0 is
                // accepted; any other index returns before the sound, the panel switch and the
                // stored choice.
                if (highlightedElement == FtueSequenceStepHighlight.HighlightElements.StoreView_FtuePack || highlightedElement != FtueSequenceStepHighlight.HighlightElements.None)
                {
                    if (index != 0)
                    {
                        return;
                    }
                }
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            this.PopulateStoreCollection(index);
            // Stored last, so a blocked click leaves the earlier choice intact; Populate uses it
            // on the next rebuild when no deep link matches.
            previousSelectedTab = index;
        }
    }

    /// <summary>
    /// One instance goes to the container and to every panel's IStoreOrg.Populate, so a field
    /// written by one reader is seen by all.
    /// </summary>
    public class StoresListOrgParams : IViewOrganizerParameter
    {
        public MonocleAssetsManagementService assetsMgtService;
        public StoreDefinitionService storeDefinitionService;
        public TimeService timeService;
        public PlayerService playerService;
        public CardDefinitionService cardDefinitionService;
        public StorePurchasingService storePurchasingService;
        public EquipmentRulesService equipmentRulesService;
        public CardRulesService cardRulesService;
        public FtueManagerService ftueManagerService;
        public GameConfigurationService gameConfigurationService;
        /// <summary>
        /// Compared with each visible store's item productIDs and then with its id to choose the
        /// tab to open.
        /// </summary>
        public string deepLinkItemID;

        /// <summary>
        /// Overwritten by PopulateStorePanel with the full-list store index before each panel is
        /// populated.
        /// </summary>
        public int currentSelectionIdx = -1;
        public Action OnCancelButton;
        public Action<StoreItemDetailsOrgParams> OnPurchaseItem;
        public Action OnPurchaseRefresh;
        public GetShipmentsSignal<GetShipmentsCommandParams> GetShipmentsSignal;
    }
}
