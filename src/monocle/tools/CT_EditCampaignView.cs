/*
 * Lets a user edit the campaign, sector and mission definitions held in
 * campaignsService.campaignsModel through three chained dropdowns. Changing the campaign
 * repopulates the sector dropdown and runs the sector handler, which in turn repopulates and runs
 * the mission handler, so each level's details panel always shows the current selection. Each
 * dropdown ends with an "Add New..." option. Picking it appends a default definition to the model,
 * and a new campaign or sector then gets its first sector and mission the same way. RebuildAll
 * mirrors the model as a GameObject tree and restarts the chain, and Update reruns it whenever
 * rebuildCampaignGO is set.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.mediation.impl;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_EditCampaignView : View
    {
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public CampaignsService campaignsService { get; set; }
        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }
        [Inject]
        public TagRulesService tagRulesService { get; set; }
        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public SetRulesService setRulesService { get; set; }

		[SerializeField]
		private Dropdown campaignSelectDropdown;
        [SerializeField]
        private CT_CampaignDetailsPanelOrg campaignDetailsPanelOrg;

        [SerializeField]
		private Dropdown sectorSelectDropdown;
		[SerializeField]
		private CT_SectorDetailsPanelOrg sectorDetailsPanelOrg;

		[SerializeField]
		private Dropdown missionSelectDropdown;
		[SerializeField]
		private CT_MissionDetailsPanelOrg missionDetailsPanelOrg;

        [SerializeField]
        private CT_AttemptTicketPanelOrg attemptTicketPanelOrg;
        [SerializeField]
        private CT_EditMissionEnemiesPanelOrg editMissionEnemiesPanelOrg;
        [SerializeField]
        private CT_EditMissionLootPanel editMissionLootPanel;
        [SerializeField]
        private CT_EditMissionRequirementsPanelOrg editMissionRequirementsPanelOrg;
        [SerializeField]
        private CT_BorrowHeroPanelOrg showBorrowHeroPanelOrg;

		/// <summary>
		/// Root of the tree built by RebuildAll; the old root is destroyed and a new one created on
		/// every rebuild.
		/// </summary>
		private GameObject campaignsParentGO;
        /// <summary>
        /// Polled by Update; the add-campaign and add-sector paths set it so the GameObject tree is
        /// rebuilt on the next frame.
        /// </summary>
        public bool rebuildCampaignGO;

		/// <summary>
		/// Stored selections, kept apart from the dropdown values; handlers called with updateIndex
		/// false reuse them, which is how RebuildAll keeps the current selection.
		/// </summary>
		private int selectedCampaignIndex;
		private int selectedSectorIndex;
		private int selectedMissionIndex;

		/// <summary>
		/// Entry i is the definition shown at dropdown option i; the trailing "Add New..." option
		/// sits at index Count and has no entry, which is how the handlers recognise an add
		/// request.
		/// </summary>
		private List<CampaignDefinitionInfo> campaignsInDropdown = new List<CampaignDefinitionInfo>();
		private List<SectorDefinitionInfo> sectorsInDropdown = new List<SectorDefinitionInfo>();
		private List<MissionDefinitionInfo> missionsInDropdown = new List<MissionDefinitionInfo>();

        /// <summary>
        /// Filled by PopulateMissionDropdown and handed to the mission details panel.
        /// </summary>
        private List<MissionDefinitionInfo> missionsPrereqs = new List<MissionDefinitionInfo>();

		public virtual void Init()
		{
		}

		/// <summary>
		/// RebuildAll runs before the side panels are hidden, so the view opens with fresh data and
		/// only the main panels visible.
		/// </summary>
		public void Show()
		{
			this.gameObject.SetActive(true);
			this.RebuildAll();

            attemptTicketPanelOrg.Hide();
            editMissionEnemiesPanelOrg.Hide();
            editMissionLootPanel.Hide();
            editMissionRequirementsPanelOrg.Hide();
            showBorrowHeroPanelOrg.Hide();
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

        public void Update()
        {
            // The flag is cleared before rebuilding, so a flag set again during the rebuild is
            // kept and handled on the next frame.
            if (this.rebuildCampaignGO)
            {
                this.rebuildCampaignGO = false;
                this.RebuildAll();
            }
        }

		/// <summary>
		/// updateIndex is true when the user picks an option: the index is read from the dropdown
		/// and the sector choice resets to the first entry. Example: with three campaigns, "Add
		/// New..." is option 3; value 3 is not below Count 3, so "c4" is appended, the list is
		/// rebuilt, and index 3 now points at it.
		/// </summary>
		public void OnCampaignChanged(bool updateIndex)
		{
            if (updateIndex)
            {
                this.selectedCampaignIndex = this.campaignSelectDropdown.value;
                this.selectedSectorIndex = 0;
            }

            if (this.campaignSelectDropdown.value >= this.campaignsInDropdown.Count)
            {
                this.rebuildCampaignGO = true;
                this.AddNewCampaign();
                this.PopulateCampaignDropdown();
            }

            CampaignDefinitionInfo cdi = null;
            // Needs selectedCampaignIndex to be within campaignsInDropdown; the add path above
            // ensures this for the "Add New..." option.
            cdi = this.campaignsInDropdown[this.selectedCampaignIndex];

            this.campaignDetailsPanelOrg.Populate(this, cdi);
            this.PopulateSectorDropdown();
            this.OnSectorChanged(updateIndex);
		}

        /// <summary>
        /// The id comes from the model's campaign count: with 3 campaigns the new one is "c4". It
        /// is not checked against existing ids. Because the new campaign has no sectors, sector
        /// index 0 lands on "Add New..." and a first sector is created automatically.
        /// </summary>
        void AddNewCampaign()
        {
            string newName = "c" + (this.campaignsService.campaignsModel.campaigns.Count + 1);
            CampaignDefinitionInfo cdi = new CampaignDefinitionInfo();
            cdi.id = newName;

            this.campaignsService.campaignsModel.campaigns.Add(cdi);

            this.selectedSectorIndex = 0;
        }

        /// <summary>
        /// Follows the same pattern as OnCampaignChanged one level down, adding a sector when the
        /// "Add New..." option is chosen.
        /// </summary>
        public void OnSectorChanged(bool updateIndex)
        {
            CampaignDefinitionInfo cdi = this.campaignsInDropdown[this.selectedCampaignIndex];
            if (updateIndex)
            {
                this.selectedSectorIndex = this.sectorSelectDropdown.value;
                this.selectedMissionIndex = 0;
            }

            if (this.sectorSelectDropdown.value >= this.sectorsInDropdown.Count)
            {
                this.sectorDetailsPanelOrg.gameObject.SetActive(false);

                this.rebuildCampaignGO = true;
                this.AddNewSector();
                this.PopulateSectorDropdown();
            }

            this.sectorDetailsPanelOrg.gameObject.SetActive(true);
            SectorDefinitionInfo sdi = this.sectorsInDropdown[this.selectedSectorIndex];
            // A campaign without nextDifficulty gets, as the panel's sector list, the sectors of
            // every campaign whose nextDifficulty names it. A campaign with nextDifficulty gets
            // its own sectors instead.
            if (String.IsNullOrEmpty(cdi.nextDifficulty))
            {
                List<SectorDefinitionInfo> previousSectors = new List<SectorDefinitionInfo>();

                //look for any campaigns that might feed into this one
                foreach (CampaignDefinitionInfo cdefinfo in this.campaignsInDropdown)
                {
                    if (!String.IsNullOrEmpty(cdefinfo.nextDifficulty) && cdefinfo.nextDifficulty.Equals(cdi.id))
                    {
                        //found
                        IEnumerable<SectorDefinitionInfo> previousCampaignSectors = this.campaignsService.GetSectors(cdefinfo.id);
                        foreach (SectorDefinitionInfo checkSector in previousCampaignSectors)
                        {
                            previousSectors.Add(checkSector);
                        }
                    }
                }

                this.sectorDetailsPanelOrg.Populate(this, sdi, previousSectors);
            }
            else
            {
                this.sectorDetailsPanelOrg.Populate(this, sdi, this.sectorsInDropdown);
            }

            this.PopulateMissionDropdown();
            this.OnMissionChanged(updateIndex);
        }

		/// <summary>
		/// Counts the selected campaign's sectors, duplicates included, and names the new one from
		/// that count: campaign "c2" with two sectors gives "c2s3". Duplicate ids are only logged.
		/// The new sector costs 10 "Energy". The mission index resets so the new, empty sector's
		/// "Add New..." option creates its first mission.
		/// </summary>
		void AddNewSector()
		{
			int campaignIndex = this.campaignSelectDropdown.value;
			CampaignDefinitionInfo cdi = this.campaignsInDropdown[campaignIndex];

			int seen = 0;
			Dictionary<String, SectorDefinitionInfo> sectorMap = new Dictionary<string, SectorDefinitionInfo>();
			IEnumerable<SectorDefinitionInfo> sectors = this.campaignsService.GetSectors(cdi.id);
			foreach (SectorDefinitionInfo sdi in sectors)
			{
				if (sectorMap.ContainsKey(sdi.id))
				{
					Debug.LogError("Duplicate sector name:" + sdi.id);
				}
				else
				{
					sectorMap.Add(sdi.id, sdi);
				}

				seen++;
			}

			string newName = cdi.id + "s" + (seen + 1);
			SectorDefinitionInfo newSectorInfo = new SectorDefinitionInfo();
			newSectorInfo.id = newName;
			newSectorInfo.campaignID = cdi.id;

			CostOptionInfo newCost = new CostOptionInfo();
			newCost.currency = "Energy";
			newCost.quantity = 10;
			newSectorInfo.cost.Add(newCost);

			this.campaignsService.campaignsModel.sectors.Add(newSectorInfo);

            //also reset mission list
            this.selectedMissionIndex = 0;
		}

        /// <summary>
        /// Mission-level counterpart of OnSectorChanged. Adding a mission here does not set
        /// rebuildCampaignGO.
        /// </summary>
        public void OnMissionChanged(bool updateIndex)
        {
            if (updateIndex)
            {
                this.selectedMissionIndex = this.missionSelectDropdown.value;
            }

            if (this.missionSelectDropdown.value >= this.missionsInDropdown.Count)
            {
                this.missionDetailsPanelOrg.gameObject.SetActive(false);
                this.AddNewMission();
                this.PopulateMissionDropdown();
            }

            this.missionDetailsPanelOrg.gameObject.SetActive(true);
            MissionDefinitionInfo mdi = this.missionsInDropdown[this.selectedMissionIndex];
            this.missionDetailsPanelOrg.Populate(this, mdi, this.missionsPrereqs);
        }

        /// <summary>
        /// Names the mission from the selected sector's mission count: sector "c2s3" with one
        /// mission gives "c2s3m2". If the sector already has missions, the last one's waves and
        /// loot tables are copied. Then one more wave of two enemies is appended, so copying a
        /// three-wave mission yields four waves.
        /// </summary>
        void AddNewMission()
        {
            int sectorIndex = this.sectorSelectDropdown.value;
            SectorDefinitionInfo sdi = this.sectorsInDropdown[sectorIndex];

            Dictionary<String, MissionDefinitionInfo> missionMap = new Dictionary<string, MissionDefinitionInfo>();
            int seen = 0;
            MissionDefinitionInfo last = null;
            IEnumerable<MissionDefinitionInfo> missions = this.campaignsService.GetMissions(sdi.id);
            foreach (MissionDefinitionInfo mdi in missions)
            {
                if (missionMap.ContainsKey(mdi.id))
                {
                    Debug.LogError("Duplicate mission name:" + mdi.id);
                }
                else
                {
                    missionMap.Add(mdi.id, mdi);
                }

                last = mdi;
                seen++;
            }

            string newName = sdi.id + "m" + (seen + 1);
            MissionDefinitionInfo newMissionInfo = new MissionDefinitionInfo();
            newMissionInfo.id = newName;
            newMissionInfo.sectorID = sdi.id;
            newMissionInfo.missionSetPiece = "nostromo1";

            if (last != null)
            {
                //copy from last
                newMissionInfo.enemiesPerWave = new List<List<MissionEnemyInfo>>(last.enemiesPerWave);
                if (last.firstTimeRewardsLootTable != null)
                {
                    newMissionInfo.firstTimeRewardsLootTable = new LootTableInfo(last.firstTimeRewardsLootTable);
                }
                if (last.rewardsLootTable != null)
                {
                    newMissionInfo.rewardsLootTable = new LootTableInfo(last.rewardsLootTable);
                }
            }

            //default 1 enemy wave
            List<MissionEnemyInfo> wave1 = new List<MissionEnemyInfo>();
            for (int i = 0; i < 2; i++)
            {
                MissionEnemyInfo mei = new MissionEnemyInfo();
                // Needs at least one card definition; every default enemy uses the first one.
                mei.cardDefinitionID = this.cardDefinitionService.GetCardDefinitions()[0].cardDefinitionID;
                mei.cardLevel = 1;
                mei.evoLevel = 1;
                wave1.Add(mei);
            }
            newMissionInfo.enemiesPerWave.Add(wave1);

            this.campaignsService.campaignsModel.missions.Add(newMissionInfo);
        }

		/// <summary>
		/// Option labels read "id (localized name)". "Add New..." is appended last so its index
		/// equals campaignsInDropdown.Count.
		/// </summary>
		public void PopulateCampaignDropdown()
		{
			this.campaignSelectDropdown.ClearOptions();

			List<String> opts = new List<string>();
			this.campaignsInDropdown.Clear();
			
			foreach (CampaignDefinitionInfo cdi in this.campaignsService.GetCampaigns())
			{
				opts.Add(cdi.id + " (" + LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaign(cdi)) + ")");
				this.campaignsInDropdown.Add(cdi);
			}

            opts.Add("Add New...");
			
			this.campaignSelectDropdown.AddOptions(opts);

			this.campaignSelectDropdown.value = this.selectedCampaignIndex;
		}

		/// <summary>
		/// The campaign is taken from the dropdown's current value, not from selectedCampaignIndex,
		/// so PopulateCampaignDropdown must have run first.
		/// </summary>
		public void PopulateSectorDropdown()
		{
			int campaignIndex = this.campaignSelectDropdown.value;
			CampaignDefinitionInfo cdi = this.campaignsInDropdown[campaignIndex];

			this.sectorSelectDropdown.ClearOptions();
			this.sectorsInDropdown.Clear();
			
			List<String> opts = new List<string>();
			foreach (SectorDefinitionInfo sdi in this.campaignsService.GetSectors(cdi.id))
			{
				opts.Add(sdi.id + " (" + LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForSector(sdi)) + ")");
				this.sectorsInDropdown.Add(sdi);
			}
			
			opts.Add("Add New...");
			
			this.sectorSelectDropdown.AddOptions(opts);

			this.sectorSelectDropdown.value = this.selectedSectorIndex;
		}

		/// <summary>
		/// The mission list comes from the sectors selected in both dropdowns. The prerequisite
		/// list is built in two passes, explained below.
		/// </summary>
		public void PopulateMissionDropdown()
		{
			int campaignIndex = this.campaignSelectDropdown.value;
			CampaignDefinitionInfo cdi = this.campaignsInDropdown[campaignIndex];
			
			int sectorIndex = this.sectorSelectDropdown.value;
			SectorDefinitionInfo sdi = this.sectorsInDropdown[sectorIndex];

			this.missionSelectDropdown.ClearOptions();
			this.missionsInDropdown.Clear();

            this.missionsPrereqs.Clear();
			
			List<String> opts = new List<string>();
			foreach (MissionDefinitionInfo mdi in this.campaignsService.GetMissions(sdi.id))
			{
				opts.Add(mdi.id + " (" + LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(mdi)) + ")");
				this.missionsInDropdown.Add(mdi);
			}

            //this happens to work when 'cdi' (the currently chosen campaign) actually has 
            //no nextDifficulty. What happens is we gather the correct previous campaigns' missions as our presets
            foreach (CampaignDefinitionInfo cdefinfo in this.campaignsInDropdown)
            {
                if (!String.IsNullOrEmpty(cdefinfo.nextDifficulty) && cdefinfo.nextDifficulty.Equals(cdi.id))
                {
                    //found
                    foreach (SectorDefinitionInfo checkSector in this.campaignsService.GetSectors(cdefinfo.id))
                    {
                        // Only sectors of a feeding campaign whose id is a prefix of the current
                        // sector's id contribute missions.
                        if (sdi.id.StartsWith(checkSector.id))
                        {
                            foreach (MissionDefinitionInfo mdi in this.campaignsService.GetMissions(checkSector.id))
                            {
                                this.missionsPrereqs.Add(mdi);
                            }
                        }
                    }
                }
            }

            //since we don't know where missions will come from, all are added, even if they aren't legit prereqs
            foreach (CampaignDefinitionInfo cdefinfo in this.campaignsInDropdown)
            {
                // This pass adds every mission of every campaign, so missions from the first pass
                // appear a second time in missionsPrereqs.
                foreach (SectorDefinitionInfo checkSector in this.campaignsService.GetSectors(cdefinfo.id))
                {
                    foreach (MissionDefinitionInfo mdi in this.campaignsService.GetMissions(checkSector.id))
                    {
                        this.missionsPrereqs.Add(mdi);
                    }
                }
            }
			
			opts.Add("Add New...");
			
			this.missionSelectDropdown.AddOptions(opts);

			this.missionSelectDropdown.value = this.selectedMissionIndex;
		}

		/// <summary>
		/// Builds a campaign &gt; sector &gt; mission tree of GameObjects, each carrying a
		/// definition component filled from the model. Campaign and sector objects are named by id,
		/// mission objects by their localized name. It then restarts the dropdown chain with
		/// updateIndex false so the stored selections are reused.
		/// </summary>
		public void RebuildAll()
		{
			if (this.campaignsParentGO != null)
				GameObject.Destroy(this.campaignsParentGO);
			this.campaignsParentGO = new GameObject("Campaign Definitions");

			foreach (CampaignDefinitionInfo cdi in this.campaignsService.GetCampaigns())
			{
				GameObject campaignGO = new GameObject(cdi.id);
				campaignGO.transform.SetParent(this.campaignsParentGO.transform);

				CT_CampaignDefinitionInfo campaignInfo = campaignGO.AddComponent<CT_CampaignDefinitionInfo>();
				campaignInfo.PopulateFromModel(cdi);

				foreach (SectorDefinitionInfo sdi in this.campaignsService.GetSectors(cdi.id))
				{
					GameObject sectorGO = new GameObject(sdi.id);
					sectorGO.transform.SetParent(campaignGO.transform);

					CT_SectorDefinitionInfo sectorInfo = sectorGO.AddComponent<CT_SectorDefinitionInfo>();
					sectorInfo.PopulateFromModel(sdi);

					foreach (MissionDefinitionInfo mdi in this.campaignsService.GetMissions(sdi.id))
					{
						GameObject missionGO = new GameObject(LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(mdi)));
						missionGO.transform.SetParent(sectorGO.transform);

						CT_MissionDefinitionInfo missionInfo = missionGO.AddComponent<CT_MissionDefinitionInfo>();
						missionInfo.PopulateFromModel(mdi);
					}
				}
			}

			this.PopulateCampaignDropdown();
			this.OnCampaignChanged(false);
		}

        public void ShowAttempTicketPopup(CampaignDefinitionInfo cdi)
        {
            this.attemptTicketPanelOrg.Show(cdi);
        }

        public void ShowEditMissionRequirements(MissionDefinitionInfo mdi)
        {
            this.editMissionRequirementsPanelOrg.Show(mdi, this.tagRulesService);
        }

        public void ShowBorrowHeroSelector(List<String> currentList, Action<List<String>> callback)
        {
            this.showBorrowHeroPanelOrg.Show(this.cardDefinitionService, currentList, callback);
        }

        /// <summary>
        /// Campaigns "c1" and "c2" open the loot editor with isSimpleCampaign false; every other
        /// campaign opens it with true. The campaign comes from the dropdown, not from mdi.
        /// </summary>
        public void ShowEditMissionLoot(MissionDefinitionInfo mdi)
        {
            bool isSimpleCampaign = true;

            int campaignIndex = this.campaignSelectDropdown.value;
            CampaignDefinitionInfo cdi = this.campaignsInDropdown[campaignIndex];
            if (cdi.id.Equals("c1") || cdi.id.Equals("c2"))
            {
                isSimpleCampaign = false;
            }

            this.editMissionLootPanel.Show(this, mdi, isSimpleCampaign);
        }

        public void ShowEditMissionEnemies(MissionDefinitionInfo mdi)
        {
            this.editMissionEnemiesPanelOrg.Show(this.cardDefinitionService, mdi);
        }
	}
}
