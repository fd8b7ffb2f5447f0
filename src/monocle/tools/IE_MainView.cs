/*
 * Drives an island editor screen with two tabs: one paints the territories of a topology on a hex
 * map by difficulty or switches to wall editing, and the other edits tiers, tier versions and
 * per-difficulty daily rewards. Every edit is written straight into the model objects held by
 * islandPvpRulesService. The map is rebuilt after each topology change, and Update refreshes the
 * population and difficulty labels once for each flagged change. listenForChanges is cleared while
 * dropdowns are refilled, so the change handlers do not write back or chain into one another.
 * Tiers and versions added here become editable; other tiers and versions stay read-only unless
 * alwaysAllowTierChanges is set.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using TMPro;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace jalvabex.prirovex.monocle.tools
{
    public class IE_MainView : View
    {
        /// <summary>
        /// When true, AllowChanges returns true at once, so every tier and version can be edited,
        /// not only the ones added here.
        /// </summary>
        public bool alwaysAllowTierChanges = false;

        // Serializable
        [SerializeField] private GameObject editTopologyPanel;
        [SerializeField] private GameObject editTiersPanel;
        [SerializeField] private Image topologiesButtonImage;
        [SerializeField] private Image tiersButtonImage;
        [SerializeField] private IE_TerritoryMap territoryMap;
        /// <summary>
        /// This panel is hidden on every map rebuild, and Update pauses while it is open.
        /// </summary>
        [SerializeField] private IE_EditDailyRewardsLootPanel editDailyRewardsLootPanel;
        [SerializeField] private Text difficultyPopulationLabel;
        [SerializeField] private Text islandPopulationLabel;
        [SerializeField] private Text difficultyToPaintLabel;
        [SerializeField] private GameObject difficultyDetailsPanel;
        [SerializeField] private InputField topologyNameInput;
        [SerializeField] private InputField playerCountInput;
        [SerializeField] private InputField rewardCurrencyInput;
        [SerializeField] private InputField promotionTrophyThresholdInput;
        [SerializeField] private Dropdown selectTopologyDropdown;
        /// <summary>
        /// Indexed by the difficulty to paint: index 0 is remove mode and index n paints difficulty
        /// n, which maps to difficulty definition n-1.
        /// </summary>
        [SerializeField] private Image[] difficultyButtonImages;
        [SerializeField] private Image wallButtonImage;
        [SerializeField] private Dropdown selectTierDropdown;
        /// <summary>
        /// Lists the versions without the "Add New" entry, so its index matches the index into
        /// tierVersions.
        /// </summary>
        [SerializeField] private Dropdown activeTierVersionDropdown;
        [SerializeField] private Dropdown selectTierVersionDropdown;
        [SerializeField] private InputField idInputField;
        [SerializeField] private Dropdown selectReferenceTopologyDropdown;
        [SerializeField] private Dropdown selectTierDifficultyDropdown;
        [SerializeField] private Dropdown selectTierDummyDropdown;
        /// <summary>
        /// Shown with the selected difficulty's daily rewards and the current editability; it is a
        /// separate field from editDailyRewardsLootPanel.
        /// </summary>
        [SerializeField] private IE_EditDailyRewardsLootPanel dailyRewardslootPanel;

        /// <summary>
        /// Dispatched by OnExportButton with OnExportSuccess as its callback.
        /// </summary>
        [Inject] public IE_ExportIslandJsonSignal<IE_ExportIslandJsonParams> exportIslandJsonSignal { get; set; }
        [Inject] public SetupSignal setupSignal { get; set; }

        /// <summary>
        /// Owns the topologies, tiers and difficulty definitions that this view reads and mutates
        /// in place.
        /// </summary>
        [Inject] public IslandPvPRulesService islandPvpRulesService { get; set; }
        [Inject] public PvPRulesService pvpRulesService { get; set; }
        [Inject] public PlayerService playerService { get; set; }
        [Inject] public CardDefinitionService cardDefinitionService { get; set; }
        [Inject] public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject] public CardRulesService cardRulesService { get; set; }

        // Non-Serializable
        private string currentTopologyID = "Tier1Ver1";
        /// <summary>
        /// Created once and then refreshed on every rebuild.
        /// </summary>
        private IE_TerritoryMapOrgParams _territoryMapOrgParams;
        /// <summary>
        /// 0 means remove mode, and a positive value is written into territories as their
        /// difficulty.
        /// </summary>
        private int currentDifficultyToPaint = 1;
        /// <summary>
        /// Set by rebuilds and mode changes, then consumed once by Update.
        /// </summary>
        private bool updateDetailsPanel;
        private bool wallEditMode;
        /// <summary>
        /// Cleared while dropdowns are refilled programmatically, so the handlers that check it
        /// ignore the value changes this causes.
        /// </summary>
        private bool listenForChanges = true;

        /// <summary>
        /// Tiers and versions added since the last export; AllowChanges makes only these editable.
        /// </summary>
        private List<IslandTierDefinition> changeableTierDefinitions = new List<IslandTierDefinition>();
        private List<IslandTierVersionDefinition> changeableTierVersionDefinitions = new List<IslandTierVersionDefinition>();
        private IslandTierDefinition currentTierDefinition;
        private IslandTierVersionDefinition currentTierVersionDefinition;
        /// <summary>
        /// The rewards entry for the selected difficulty, which OnAnyValueChanged writes the reward
        /// currency into.
        /// </summary>
        private IslandDifficultyRewardsDefinition currentTierVersionDifficultyRewardsDefinition;

        /// <summary>
        /// Hides the view; Show makes it visible.
        /// </summary>
        public virtual void Init()
        {
            Hide();
        }

        /// <summary>
        /// Reuses one params object and refreshes the services and currentTopologyID on every call,
        /// so each rebuild shows the current topology and routes map clicks to OnHexSelected.
        /// </summary>
        public IE_TerritoryMapOrgParams GetAvailableSelectionParams()
        {
            if (_territoryMapOrgParams == null)
            {
                _territoryMapOrgParams = new IE_TerritoryMapOrgParams();
            }

            _territoryMapOrgParams.playerService = this.playerService;
            _territoryMapOrgParams.islandPvpRulesService = this.islandPvpRulesService;
            _territoryMapOrgParams.cardDefinitionService = this.cardDefinitionService;
            _territoryMapOrgParams.cardRulesService = this.cardRulesService;
            _territoryMapOrgParams.equipmentRulesService = this.equipmentRulesService;

            _territoryMapOrgParams.playerColor = Color.white;
            _territoryMapOrgParams.isIslandEditorMode = true;
            _territoryMapOrgParams.usedTopologyID = currentTopologyID;
            _territoryMapOrgParams.hexSelectedCallback = OnHexSelected;
            return _territoryMapOrgParams;
        }

        /// <summary>
        /// Paints the hex's territory with the chosen difficulty; remove mode (0) takes it off the topology. A new
        /// territory is adjacent to every territory beside it.
        /// </summary>
        public void OnHexSelected(PvPIslandHexOrg hex)
        {
            // In wall mode, clicks on hexes never edit territories.
            if (wallEditMode)
            {
                return;
            }

            IslandTopologyDefinition topology = islandPvpRulesService.GetIslandTopologyDefinition(currentTopologyID);
            IslandTerritoryDefinition territory = hex.currentHexDefinition;
            // Removal also strips the territory's name from every remaining territory's adjacency
            // list, so nothing still refers to it.
            if (currentDifficultyToPaint == 0 && territory != null)
            {
                topology.territoryDefinitions.Remove(territory);
                topology.territoryDefinitions.ForEach(t => t.adjacentTerritories.Remove(territory.territoryName));
            }
            else if (currentDifficultyToPaint > 0 && territory == null)
            {
                territory = new IslandTerritoryDefinition();
                // The name comes from the axial coordinates: q=2, r=-1 gives "t_2_-1".
                territory.territoryName = "t_" + hex.axialCoordinates.q + "_" + hex.axialCoordinates.r;
                territory.axialCoordinate = new HexAxialCoordinate(hex.axialCoordinates.q, hex.axialCoordinates.r);
                // Neighbours are territories at cube distance 1. Each link is added in both
                // directions, so adjacency stays symmetric.
                foreach (IslandTerritoryDefinition beside in topology.territoryDefinitions.Where(t => HexCubeCoordinate.GetCubeCoordinateDistance(new HexCubeCoordinate(t.axialCoordinate), new HexCubeCoordinate(territory.axialCoordinate)) == 1))
                {
                    beside.adjacentTerritories.Add(territory.territoryName);
                    territory.adjacentTerritories.Add(beside.territoryName);
                }
                // This is added only after the loop, because the Where query enumerates this list
                // lazily, and changing a List while enumerating it throws.
                topology.territoryDefinitions.Add(territory);
            }
            // An existing territory clicked with a positive difficulty is repainted. A remove
            // click on an empty hex changes nothing, but the map is still rebuilt.
            if (territory != null && currentDifficultyToPaint > 0)
            {
                territory.difficulty = currentDifficultyToPaint;
            }
            RebuildTopologyMap();
        }

        public void Show(IViewParams viewParams)
        {
            gameObject.SetActive(true);
            // Setting the topology dropdown value here can fire OnTopologyDropdownChanged, which
            // has no listenForChanges guard.
            OnEditTopologyButton();

            RebuildTopologyMap();

            currentDifficultyToPaint = 1;
            ClearAllButtonHighlights();
            // Highlights the difficulty 1 button, which is at index 1, because index 0 is remove
            // mode.
            difficultyButtonImages[currentDifficultyToPaint].color = Color.green;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Switches to the topology tab, refills the topology list and selects its first entry.
        /// </summary>
        public void OnEditTopologyButton()
        {
            editTopologyPanel.gameObject.SetActive(true);
            topologiesButtonImage.color = Color.green;
            editTiersPanel.gameObject.SetActive(false);
            tiersButtonImage.color = Color.white;

            PopulateTopologyDropdownOptions();
            selectTopologyDropdown.value = 0;
        }

        /// <summary>
        /// Lists the topologies in service order plus a trailing "Add New Topology..." entry, so an
        /// index equal to the topology count means "add".
        /// </summary>
        private void PopulateTopologyDropdownOptions()
        {
            selectTopologyDropdown.ClearOptions();
            List<string> optionsStr = new List<string>();
            for (int topologyIt = 0; topologyIt < islandPvpRulesService.GetNumberOfIslandTopologies(); topologyIt++)
            {
                IslandTopologyDefinition currentTopologyDefinition = islandPvpRulesService.GetIslandTopologyDefinition(topologyIt);
                optionsStr.Add(currentTopologyDefinition.topologyID);
            }
            optionsStr.Add("Add New Topology...");
            selectTopologyDropdown.AddOptions(optionsStr);
        }

        /// <summary>
        /// Switches to the tiers tab, resets the tier selection to the first tier, and then loads
        /// that tier's versions.
        /// </summary>
        public void OnEditTiersButton()
        {
            editTopologyPanel.gameObject.SetActive(false);
            topologiesButtonImage.color = Color.white;
            editTiersPanel.gameObject.SetActive(true);
            tiersButtonImage.color = Color.green;
            PopulateIslandTierDropdown();
            PopulateIslandTierVersionDropdown();
        }

        /// <summary>
        /// Uses the same trailing-entry scheme as the topology list. It does not clear
        /// listenForChanges, so setting the value can reach OnTierDropdownChanged.
        /// </summary>
        public void PopulateIslandTierDropdown()
        {
            selectTierDropdown.ClearOptions();
            List<string> optionsStr = new List<string>();
            for (int islandTierIt = 0; islandTierIt < islandPvpRulesService.GetNumberOfIslandTiers(); islandTierIt++)
            {
                IslandTierDefinition currentIslandTierDefinition = islandPvpRulesService.GetIslandTierByIndex(islandTierIt);
                optionsStr.Add(currentIslandTierDefinition.tierNumber.ToString());
            }
            optionsStr.Add("Add New Tier...");
            selectTierDropdown.AddOptions(optionsStr);
            selectTierDropdown.value = 0;
        }

        public void PopulateIslandTierVersionDropdown()
        {
            listenForChanges = false;
            // The tier is taken from the dropdown index, which matches the service's tier index
            // for every entry except the trailing "Add New" one.
            currentTierDefinition = islandPvpRulesService.GetIslandTierByIndex(selectTierDropdown.value);
            promotionTrophyThresholdInput.text = currentTierDefinition.promotionTrophyThreshold.ToString();

            int activeTierIndex = 0;
            selectTierVersionDropdown.ClearOptions();
            activeTierVersionDropdown.ClearOptions();
            List<string> optionsStr = new List<string>();
            for (int islandTierVersionIt = 0; islandTierVersionIt < currentTierDefinition.tierVersions.Count; islandTierVersionIt++)
            {
                IslandTierVersionDefinition currentIslandTierVersionDefinition = currentTierDefinition.tierVersions[islandTierVersionIt];
                optionsStr.Add(currentIslandTierVersionDefinition.id);

                // The active version is found by id. If no id matches, index 0 is selected.
                if (currentTierDefinition.activeTierVersionID.Equals(currentIslandTierVersionDefinition.id))
                {
                    activeTierIndex = islandTierVersionIt;
                }
            }
            activeTierVersionDropdown.AddOptions(optionsStr);
            activeTierVersionDropdown.value = activeTierIndex;

            // The active dropdown has already built its options from this list, so appending here
            // adds the "Add New" entry to the selection dropdown only.
            optionsStr.Add("Add New Tier Version...");
            selectTierVersionDropdown.AddOptions(optionsStr);
            selectTierVersionDropdown.value = 0;

            PopulateIslandTierVersionPanel();
            listenForChanges = true;
        }

        /// <summary>
        /// Editable when the flag is set, or when the current tier or the current version is one of
        /// the objects added since the last export.
        /// </summary>
        public bool AllowChanges()
        {
            if (alwaysAllowTierChanges == true)
            {
                return true;
            }

            return changeableTierDefinitions.Contains(currentTierDefinition)
                || changeableTierVersionDefinitions.Contains(currentTierVersionDefinition);
        }

        /// <summary>
        /// Loads the version at the selected index. It fills the reference topology dropdown,
        /// matched by id and falling back to 0, and builds difficulty options from that topology.
        /// </summary>
        public void PopulateIslandTierVersionPanel()
        {
            listenForChanges = false;
            currentTierVersionDefinition = currentTierDefinition.tierVersions[selectTierVersionDropdown.value];
            bool allowChanges = AllowChanges();

            idInputField.text = currentTierVersionDefinition.id;
            idInputField.interactable = allowChanges;

            selectReferenceTopologyDropdown.ClearOptions();
            List<string> optionsStr = new List<string>();

            int referenceTopologyIndex = 0;
            IslandTopologyDefinition referenceTopologyDef = null;
            for (int topologyIt = 0; topologyIt < islandPvpRulesService.GetNumberOfIslandTopologies(); topologyIt++)
            {
                IslandTopologyDefinition currentTopologyDefinition = islandPvpRulesService.GetIslandTopologyDefinition(topologyIt);
                optionsStr.Add(currentTopologyDefinition.topologyID);

                if (currentTopologyDefinition.topologyID.Equals(currentTierVersionDefinition.referenceTopology))
                {
                    referenceTopologyIndex = topologyIt;
                    referenceTopologyDef = currentTopologyDefinition;
                }
            }

            selectReferenceTopologyDropdown.AddOptions(optionsStr);
            selectReferenceTopologyDropdown.value = referenceTopologyIndex;
            selectReferenceTopologyDropdown.interactable = allowChanges;

            selectTierDifficultyDropdown.ClearOptions();
            List<string> difficultyList = new List<string>();
            // A reference topology with 3 difficulties gives "1", "2", "3", so option index i
            // means difficulty i+1. If no topology matched, the list is empty.
            for (int i = 0; referenceTopologyDef != null && i < referenceTopologyDef.territoryDifficulties.Count; i++)
            {
                difficultyList.Add((i+1).ToString());
            }
            selectTierDifficultyDropdown.AddOptions(difficultyList);
            selectTierDifficultyDropdown.value = 0;

            PopulateIslandTierVersionDifficultyPanel();
            listenForChanges = true;
        }

        /// <summary>
        /// Makes sure per-difficulty data exists up to the selected index, then shows that
        /// difficulty's reward currency, dummy prefix and loot.
        /// </summary>
        public void PopulateIslandTierVersionDifficultyPanel()
        {
            listenForChanges = false;

            // Populate with more difficulties when necessary
            if (selectTierDifficultyDropdown.value >= currentTierVersionDefinition.difficultyDailyRewards.Count)
            {
                // For example, with 2 entries and index 4 selected, entries 2, 3 and 4 are added.
                // Each copies the last entry, or is a default entry when the list was empty.
                for (int i = currentTierVersionDefinition.difficultyDailyRewards.Count; i <= selectTierDifficultyDropdown.value; ++i)
                {
                    IslandDifficultyRewardsDefinition newDifficultyRewardsDef = null;
                    if (currentTierVersionDefinition.difficultyDailyRewards.Count > 0)
                    {
                        newDifficultyRewardsDef = new IslandDifficultyRewardsDefinition(currentTierVersionDefinition.difficultyDailyRewards[currentTierVersionDefinition.difficultyDailyRewards.Count - 1]);
                    }
                    else
                    {
                        newDifficultyRewardsDef = new IslandDifficultyRewardsDefinition();
                    }
                    currentTierVersionDefinition.difficultyDailyRewards.Add(newDifficultyRewardsDef);
                }
            }
            // The dummy lists grow the same way, by copying the last list. If there is no list
            // yet, nothing is added.
            if (selectTierDifficultyDropdown.value >= currentTierVersionDefinition.dummyPlayerIds.Count)
            {
                for (int i = currentTierVersionDefinition.dummyPlayerIds.Count; i <= selectTierDifficultyDropdown.value; ++i)
                {
                    if (currentTierVersionDefinition.dummyPlayerIds.Count > 0)
                    {
                        List<string> newDummyList = new List<string>(currentTierVersionDefinition.dummyPlayerIds[currentTierVersionDefinition.dummyPlayerIds.Count - 1]);
                        currentTierVersionDefinition.dummyPlayerIds.Add(newDummyList);
                    }
                }
            }

            // Continue if dropdown value is valid
            if (selectTierDifficultyDropdown.value < 0
                || selectTierDifficultyDropdown.value >= currentTierVersionDefinition.difficultyDailyRewards.Count)
            {
                // After the growth above, only a negative dropdown value can reach this branch.
                Debug.LogError("PopulateIslandTierVersionDifficultyPanel: Invalid selectTierDifficultyDropdown.value");
                // The flag is restored before this early return, so later user edits are not
                // ignored.
                listenForChanges = true;
                return;
            }

            int tierDifficultyDropdownValue = selectTierDifficultyDropdown.value;
            currentTierVersionDifficultyRewardsDefinition = currentTierVersionDefinition.difficultyDailyRewards[tierDifficultyDropdownValue];
            rewardCurrencyInput.text = currentTierVersionDifficultyRewardsDefinition.rewardCurrencyPerPeriod.ToString();

            bool allowChanges = AllowChanges();

            selectTierDummyDropdown.ClearOptions();
            List<string> optionsStr = new List<string>();
            foreach (var dummy in pvpRulesService.GetDummyPlayersList())
            {
                // Each option is the first "dummy".Length + 1 = 6 characters of an id, with
                // duplicates removed, so ids that share that prefix become one option.
                string dummyRef = dummy.Substring(0, "dummy".Length + 1);
                if (!optionsStr.Contains(dummyRef))
                {
                    optionsStr.Add(dummyRef);
                }
            }
            selectTierDummyDropdown.AddOptions(optionsStr);

            if (currentTierVersionDefinition.dummyPlayerIds.Count > 0)
            {
                // Uses the first dummy id of the selected difficulty. If several prefixes match,
                // the last one wins.
                string tierDummyRef = currentTierVersionDefinition.dummyPlayerIds[tierDifficultyDropdownValue][0];

                for (int i = 0; i < optionsStr.Count; i++)
                {
                    if (tierDummyRef.StartsWith(optionsStr[i]))
                    {
                        selectTierDummyDropdown.value = i;
                    }
                }
            }
            else
            {
                selectTierDummyDropdown.value = 0;
            }

            selectTierDummyDropdown.interactable = allowChanges;
            rewardCurrencyInput.interactable = allowChanges;
            // The loot panel edits the rewards list in place and gets the same editability as the
            // other fields.
            dailyRewardslootPanel.Show(this, currentTierVersionDifficultyRewardsDefinition.dailyRewards, allowChanges);

            listenForChanges = true;
        }

        /// <summary>
        /// "Add New Tier..." adds a copy of the last tier, numbered after it, which stays editable until the export.
        /// </summary>
        public void OnTierDropdownChanged()
        {
            if (!listenForChanges)
            {
                return;
            }

            int tiers = islandPvpRulesService.GetNumberOfIslandTiers();
            if (selectTierDropdown.value >= tiers)
            {
                // For example, with 3 tiers, choosing index 3 copies the tier at index 2, bumps
                // the number, and then selects the new tier at index 3.
                IslandTierDefinition newTier = new IslandTierDefinition(islandPvpRulesService.GetIslandTierByIndex(tiers - 1));
                newTier.tierNumber++;
                islandPvpRulesService.islandPvpRulesModel.islandTiers.Add(newTier);
                changeableTierDefinitions.Add(newTier);
                // Refilling resets the selection to 0, so the new tier is selected again right
                // after.
                PopulateIslandTierDropdown();
                selectTierDropdown.value = tiers;
            }
            PopulateIslandTierVersionDropdown();
        }

        /// <summary>
        /// "Add New Tier Version..." adds a copy of the tier's last version, which stays editable until the export.
        /// </summary>
        public void OnTierVersionDropdownChanged()
        {
            if (!listenForChanges)
            {
                return;
            }

            int versions = currentTierDefinition.tierVersions.Count;
            if (selectTierVersionDropdown.value >= versions)
            {
                IslandTierVersionDefinition newVersion = new IslandTierVersionDefinition(currentTierDefinition.tierVersions[versions - 1]);
                // New ids are "v" plus the new count: with 2 versions the copy is "v3".
                newVersion.id = "v" + (versions + 1);
                currentTierDefinition.tierVersions.Add(newVersion);
                changeableTierVersionDefinitions.Add(newVersion);
                PopulateIslandTierVersionDropdown();
                selectTierVersionDropdown.value = versions;
            }
            PopulateIslandTierVersionPanel();
        }

        /// <summary>
        /// Switching difficulty only reloads the difficulty panel. Missing entries are created
        /// there.
        /// </summary>
        public void OnTierVersionDifficutyDropdownChanged()
        {
            if (!listenForChanges)
            {
                return;
            }

            PopulateIslandTierVersionDifficultyPanel();
        }

        public void OnTierVersionReferenceTopologyDropdownChanged()
        {
            if (!listenForChanges)
            {
                return;
            }

            // Stores the option's topology id, then reloads the panel so the difficulty options
            // follow the new reference topology.
            currentTierVersionDefinition.referenceTopology = selectReferenceTopologyDropdown.options[selectReferenceTopologyDropdown.value].text;
            PopulateIslandTierVersionPanel();
        }

        /// <summary>
        /// Shows the chosen topology; "Add New Topology..." adds a copy of the current one under a new id.
        /// </summary>
        public void OnTopologyDropdownChanged()
        {
            int topologies = islandPvpRulesService.GetNumberOfIslandTopologies();
            if (selectTopologyDropdown.value >= topologies)
            {
                // Copies the currently shown topology, not the last one in the list. With 4
                // topologies the copy gets the id "Topology5".
                IslandTopologyDefinition newTopology = new IslandTopologyDefinition(islandPvpRulesService.GetIslandTopologyDefinition(currentTopologyID));
                newTopology.topologyID = "Topology" + (topologies + 1);
                islandPvpRulesService.islandPvpRulesModel.topologies.Add(newTopology);
                PopulateTopologyDropdownOptions();
                selectTopologyDropdown.value = topologies;
            }
            // The shown topology is identified by the option text, which is the topology id.
            currentTopologyID = selectTopologyDropdown.options[selectTopologyDropdown.value].text;
            RebuildTopologyMap();
        }

        /// <summary>
        /// Clears and repopulates the map from fresh params, marks the labels for refresh, and
        /// closes the loot editor.
        /// </summary>
        public void RebuildTopologyMap()
        {
            IE_TerritoryMapOrgParams dmparams = GetAvailableSelectionParams();
            territoryMap.InvalidateIsland();
            territoryMap.Populate(dmparams);
            updateDetailsPanel = true;
            editDailyRewardsLootPanel.Hide();
        }

        public void Update()
        {
            // While the loot editor is open the flag stays set, so the refresh runs after it
            // closes.
            if(editDailyRewardsLootPanel.gameObject.activeSelf)
            {
                return;
            }
            if (updateDetailsPanel)
            {
                islandPopulationLabel.text = "Spawnable Population: " + islandPvpRulesService.GetSpawnablePopulationForIsland(currentTopologyID);
                islandPopulationLabel.text += "\nTotal Population: " + islandPvpRulesService.GetPopulationForIsland(currentTopologyID);

                int[] popsPerDiff = islandPvpRulesService.GetPopulationForIslandPerDifficulty(currentTopologyID);
                // Per-difficulty populations are joined as "3 / 5 / 2".
                islandPopulationLabel.text += "\n" + string.Join(" / ", Array.ConvertAll(popsPerDiff, Convert.ToString));

                updateDetailsPanel = false;

                if (wallEditMode)
                {
                    difficultyToPaintLabel.text = "Wall Edit Mode";
                    territoryMap.EnableWallButtons();
                }
                else
                {
                    // In paint and remove modes the wall buttons are hidden.
                    territoryMap.DisableWallButtons();

                    if (currentDifficultyToPaint == 0)
                    {
                        difficultyDetailsPanel.SetActive(false);
                        difficultyToPaintLabel.text = "Remove Mode";
                    }
                    else
                    {
                        difficultyToPaintLabel.text = "Difficulty:" + currentDifficultyToPaint;
                        difficultyDetailsPanel.SetActive(true);
                        PopulateDetailsPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Button i is checked against difficulty definition i-1. Button 0 (remove) is always
        /// white. For example, a topology with 2 difficulties and 4 buttons gives white for 0 to 2
        /// and gray for 3.
        /// </summary>
        private void ClearAllButtonHighlights()
        {
            for (int difficultyButtonIt = 0; difficultyButtonIt < difficultyButtonImages.Length; difficultyButtonIt++)
            {
                IslandDifficultyDefinition definitionForDifficulty = islandPvpRulesService.GetIslandDifficultyDefinition(currentTopologyID, difficultyButtonIt - 1);
                if (definitionForDifficulty != null || difficultyButtonIt == 0)
                {
                    difficultyButtonImages[difficultyButtonIt].color = Color.white;
                }
                else
                {
                    difficultyButtonImages[difficultyButtonIt].color = Color.gray;
                }
            }
            wallButtonImage.color = Color.white;
        }

        /// <summary>
        /// The difficulty is the button index, and choosing one leaves wall mode.
        /// </summary>
        public void OnChangeDifficultyToPaint(int difficulty)
        {
            currentDifficultyToPaint = difficulty;
            wallEditMode = false;
            updateDetailsPanel = true;
            ClearAllButtonHighlights();
            difficultyButtonImages[difficulty].color = Color.green;
        }

        public void OnChangeToWallEditMode()
        {
            wallEditMode = true;
            // Setting the difficulty to 0 makes the labels read as remove mode, but OnHexSelected
            // returns early while in wall mode.
            currentDifficultyToPaint = 0;
            updateDetailsPanel = true;
            ClearAllButtonHighlights();
            wallButtonImage.color = Color.green;
        }

        /// <summary>
        /// Shows the painted difficulty's population and players per territory. If that difficulty
        /// has no definition, the player count field is left as it was.
        /// </summary>
        private void PopulateDetailsPanel()
        {
            difficultyPopulationLabel.text = "Difficulty Population: " + islandPvpRulesService.GetPopulationForDifficulty(currentTopologyID, currentDifficultyToPaint);

            IslandTopologyDefinition topologyDefinition = islandPvpRulesService.GetIslandTopologyDefinition(currentTopologyID);
            topologyNameInput.text = topologyDefinition.topologyID;

            IslandDifficultyDefinition islandDifficultyDef = islandPvpRulesService.GetIslandDifficultyDefinition(currentTopologyID, currentDifficultyToPaint - 1);
            if (islandDifficultyDef != null)
            {
                playerCountInput.text = islandDifficultyDef.playersPerTerritory.ToString();
            }
        }

        /// <summary>
        /// Writes the edited fields into the rules: the painted difficulty's players per territory, and, where the
        /// tier or its version may change, the trophy threshold, the version id, the active version and the
        /// difficulty's reward currency.
        /// </summary>
        public void OnAnyValueChanged()
        {
            if (!listenForChanges)
            {
                return;
            }

            int value;
            // Players per territory is saved whatever AllowChanges returns. Input that does not
            // parse as an integer is ignored.
            IslandDifficultyDefinition difficultyDef = islandPvpRulesService.GetIslandDifficultyDefinition(currentTopologyID, currentDifficultyToPaint - 1);
            if (difficultyDef != null && int.TryParse(playerCountInput.text, out value))
            {
                difficultyDef.playersPerTerritory = value;
            }
            // Tier fields are written only when a version is loaded and editing is allowed.
            if (currentTierVersionDefinition == null || !AllowChanges())
            {
                return;
            }
            if (int.TryParse(promotionTrophyThresholdInput.text, out value))
            {
                currentTierDefinition.promotionTrophyThreshold = value;
            }
            // The active version is taken from the option text, which is the version id.
            currentTierDefinition.activeTierVersionID = activeTierVersionDropdown.options[activeTierVersionDropdown.value].text;
            currentTierVersionDefinition.id = idInputField.text;
            if (int.TryParse(rewardCurrencyInput.text, out value))
            {
                currentTierVersionDifficultyRewardsDefinition.rewardCurrencyPerPeriod = value;
            }
        }

        /// <summary>
        /// The changeable lists are cleared right after dispatch, not in the callback, so the added
        /// tiers and versions become read-only at once.
        /// </summary>
        public void OnExportButton()
        {
            IE_ExportIslandJsonParams exportParams = new IE_ExportIslandJsonParams();
            exportParams.callback = OnExportSuccess;
            exportIslandJsonSignal.Dispatch(exportParams);
            changeableTierDefinitions.Clear();
            changeableTierVersionDefinitions.Clear();
        }

        /// <summary>
        /// The export callback only logs.
        /// </summary>
        public void OnExportSuccess()
        {
            Debug.Log("OnExportSuccess");
        }
    }
}
