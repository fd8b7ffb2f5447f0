/*
 * Drives the campaign screen: it chooses between the normal and hard campaign, builds one tab per
 * sector, lazily builds the content panel of the selected sector, and sends popup, store,
 * navigation and tutorial requests out through injected signals and services. Show settles which
 * parameters to use, then assigns currentMode, whose setter calls Populate to rebuild the tabs,
 * work out the active sectors and switch on the best tab. Sector selection reaches PopulateSector
 * through OnSectorSelected. currentCampaignViewParams is shared state that Populate writes back
 * into, so it must exist before currentMode changes. Many input handlers do nothing while the
 * tutorial is in its mandatory flow phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Serves as an IGameComponent for CampaignViewParams and as a HideableGameComponent through
    /// Show and Hide. Every property marked Inject is filled in by the injection framework, and
    /// this class never assigns any of them itself.
    /// </summary>
    public class CampaignView : View, IGameComponent<CampaignViewParams>, HideableGameComponent
    {
        [Inject]
        public ShowSquadSelectionViewSignal<SquadSelectionViewParams> showSquadSelectionViewSignal { get; set; }

        [Inject]
        public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal { get; set; }

        [Inject]
        public StartMissionSignal<StartMissionParams> startMissionSignal { get; set; }
        
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        [Inject]
        public CampaignsService campaignsService { get; set; }

        [Inject]
        public SharedLootService lootService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }

        [Inject]
        public PlayerRulesService playerRulesService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public SetRulesService setRulesService { get; set; }

        [Inject]
        public GameRulesService gameRulesService { get; set; }

        [Inject]
        public TimeService timeService { get; set; }

        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject]

        public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }

        [Inject]
        public HomeButtonTriggeredSignal homeButtonTriggered { get; set; }

        [Inject]
        public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2ChoiceSignal { get; set; }

        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        [Inject]
        public ResetAttemptTicketsSignal<ResetAttemptTicketsParams> resetAttemptTicketsSignal { get; set; }

        [Inject]
        public LevelUpPlayerSignal<System.Action> levelUpPlayerSignal { get; set; }

        [Inject]
        public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }

        [Inject]
        public ShowMissionRewardsPopupViewSignal<MissionRewardsPopupViewParams> showMissionRewardsPopupViewSignal { get; set; }

        [Inject]
        public ShowSimulateMissionPopupViewSignal<SimulateMissionPopupViewParams> showSimulateMissionPopupViewSignal { get; set; }

        /// <summary>
        /// Its value is refreshed from the player's badge value each time Show runs.
        /// </summary>
        public ButtonBadgeOrg homeButtonBadge;

        [SerializeField]
        private Transform sectorItemOrgs;

        [SerializeField]
        private Transform sectorTabItemOrgs;

        [SerializeField]
        private CampaignHUDOrg campaignHUDOrg;

        [SerializeField]
        private SectorTabItemOrg sectorTabItemOrgPrefab;

        [SerializeField]
        private SectorItemOrg sectorItemOrgPrefab;

        [SerializeField]
        private ToggleGroup sectorsToggleGroup;

        [SerializeField]
        private TMPro.TMP_Text normalLabel;

        [SerializeField]
        private TMPro.TMP_Text hardLabel;

        [SerializeField]
        private Toggle normalDifficulty;

        [SerializeField]
        private Toggle hardDifficulty;

        [SerializeField]
        private Image hardCampaignLock;

        /// <summary>
        /// Maps sector id to its tab. Init and every Populate call replace it with an empty
        /// dictionary, so it only ever holds the tabs of the current campaign.
        /// </summary>
        [SerializeField]
        private Dictionary<string, SectorTabItemOrg> sectorTabItemsQuickRef;

        /// <summary>
        /// Maps sector id to its content panel. PopulateSector fills it on demand, and Populate
        /// clears it while its loops destroy the panels it held.
        /// </summary>
        [SerializeField]
        private Dictionary<string, SectorItemOrg> sectorItemsQuickRef;

        private CAMPAIGN_MODE _currentMode;

        public CAMPAIGN_MODE currentMode
        {
            get { return _currentMode; }
            // Assigning a mode rebuilds the view straight away: NORMAL populates campaign "c1",
            // HARD populates "c2", and the tab label colours follow. The lock check runs after the
            // switch, so a locked hard mode overrides the hard label's colour. For example,
            // entering NORMAL while hard is locked leaves the hard label disabled and the lock
            // image visible. A value matching neither case populates nothing, but the lock state
            // is still updated.
            set 
            { 
                _currentMode = value;
                switch (value)
                {
                    case CAMPAIGN_MODE.NORMAL:
                        Populate("c1");
                        normalLabel.color = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
                        hardLabel.color = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
                        break;
                    case CAMPAIGN_MODE.HARD:
                        Populate("c2");
                        normalLabel.color = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
                        hardLabel.color = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
                        break;
                }

                if (IsHardModeUnlocked())
                {
                    hardCampaignLock.gameObject.SetActive(false);
                }
                else
                {
                    hardLabel.color = MonocleGameConstants.UI_DISABLED_COLOR;
                    hardCampaignLock.gameObject.SetActive(true);
                }
            }
        }

        protected string currentCampaignID;

        /// <summary>
        /// Sector whose panel is currently shown. Populate does not reset it, so it survives
        /// campaign switches.
        /// </summary>
        protected string selectedSectorId;

        /// <summary>
        /// Ids of the sectors the player may open, kept in the order GetSectors returns them.
        /// InitActiveSectors rebuilds the list.
        /// </summary>
        protected List<string> activeSectors = new List<string>();

        /// <summary>
        /// Parameters of the last Show. Show(null) reuses them, and Populate writes campaignID into
        /// them, so this must be non-null before currentMode is assigned.
        /// </summary>
        public CampaignViewParams currentCampaignViewParams;

        /// <summary>
        /// Creates the lookup dictionaries and sets the localized difficulty labels. Only the label
        /// text is done here; the label colours are set by the currentMode setter.
        /// </summary>
        public virtual void Init()
        {
            sectorTabItemsQuickRef = new Dictionary<string, SectorTabItemOrg>();
            sectorItemsQuickRef = new Dictionary<string, SectorItemOrg>();

            normalLabel.text = LocalizationManager.GetInstance().GetString("kLang_Campaign.Normal");
            hardLabel.text = LocalizationManager.GetInstance().GetString("kLang_Campaign.Hard");
        }

        /// <summary>
        /// A sector counts as active only if the player meets its level requirement and at least
        /// one of its missions has its prerequisites met. The list is rebuilt from scratch on every
        /// call.
        /// </summary>
        public void InitActiveSectors(string campaignId)
        {
            activeSectors = new List<string>();

            foreach (var sector in campaignsService.GetSectors(campaignId))
            {
                int requiredLevel = sector.requiredPlayerLevel;
                // For example, at player level 5 a sector that needs level 6 is skipped without
                // checking any missions. At level 6 it is added as soon as the first mission that
                // passes its prerequisites is found.
                if (playerService.GetPlayerLevel() >= requiredLevel)
                {
                    //Sector active if any mission is unlocked for sector
                    var missions = campaignsService.GetMissions(sector.id);
                    foreach (var mission in missions)
                    {
                        if (playerService.MissionPrerequisitesAreMet(mission.id))
                        {
                            activeSectors.Add(sector.id);
                            break;
                        }
                    }
                }
            }
        }

        public void Show(CampaignViewParams viewParams)
        {
            // Without both toggles the view stays hidden, because the mode selection below depends
            // on them.
            if (hardDifficulty == null || normalDifficulty == null)
            {
                Debug.LogError("Difficulty toggles aren't set properly!");
                return;
            }

            // Explicit parameters win, then the previous ones, then fresh defaults. This is why
            // OnStoreClosed can call Show(null) and return to the same campaign.
            currentCampaignViewParams = viewParams ?? currentCampaignViewParams ?? new CampaignViewParams();

            this.gameObject.SetActive(true);

            CampaignDefinitionInfo initialCampaignInfo = campaignsService.GetCampaign(currentCampaignViewParams.campaignID);
            if (initialCampaignInfo != null)
            {
                // A request for the hard campaign while it is still locked is dropped completely.
                // Campaign, sector and mission are all cleared so that Populate does not try to
                // reselect a hard sector.
                if (initialCampaignInfo.id.Equals("c2") && !IsHardModeUnlocked())
                {
                    initialCampaignInfo = null;
                    currentCampaignViewParams.campaignID = null;
                    currentCampaignViewParams.sectorID = null;
                    currentCampaignViewParams.missionID = null;
                }
            }
            if (initialCampaignInfo != null)
            {
                // The toggles are set before currentMode, so the visible toggle state already
                // matches when the setter rebuilds the view. Any campaign other than "c2", or none
                // at all, falls back to NORMAL.
                if (initialCampaignInfo.id.Equals("c2"))
                {
                    hardDifficulty.isOn = true;
                    normalDifficulty.isOn = false;
                    currentMode = CAMPAIGN_MODE.HARD;
                }
                else
                {
                    normalDifficulty.isOn = true;
                    hardDifficulty.isOn = false;
                    currentMode = CAMPAIGN_MODE.NORMAL;
                }
            }
            else
            {
                normalDifficulty.isOn = true;
                hardDifficulty.isOn = false;
                currentMode = CAMPAIGN_MODE.NORMAL;
            }

            // This trigger is sent on every Show while hard mode is unlocked, not only the first
            // time.
            if (IsHardModeUnlocked())
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerUnlockedHardMode);
            }

            // When a level-up is pending, the campaign-entered tutorial trigger waits until the
            // level-up popup calls LevelUpPopupClosed. Otherwise it is sent straight away.
            if(playerService.CanPlayerLevelUp())
            {
                levelUpPlayerSignal.Dispatch(LevelUpPopupClosed);
            }
            else
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CampaignViewEntered);
            }

            AudioManager.GetInstance().StartUIMusic();

            homeButtonBadge.SetValue(playerService.GetHomeButtonBadgeValue(), true);

        }

        /// <summary>
        /// Callback handed to the level-up signal; it sends the trigger that Show deferred.
        /// </summary>
        private void LevelUpPopupClosed()
        {
            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CampaignViewEntered);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the tab strip for one campaign and records the campaign id in both
        /// currentCampaignID and the shared parameters. A null or empty id leaves everything as it
        /// was.
        /// </summary>
        public void Populate(string campaignID)
        {
            if (string.IsNullOrEmpty(campaignID))
            {
                return;
            }

            sectorTabItemsQuickRef = new Dictionary<string, SectorTabItemOrg>();
            sectorItemsQuickRef = new Dictionary<string, SectorItemOrg>();

            currentCampaignID = campaignID;
            currentCampaignViewParams.campaignID = currentCampaignID;

            // Both containers are emptied, so tabs and panels from the previous campaign do not
            // stay next to the new ones.
            foreach (Transform child in sectorTabItemOrgs)
            {
                GameObject.Destroy(child.gameObject);
            }
            foreach (Transform child in sectorItemOrgs)
            {
                GameObject.Destroy(child.gameObject);
            }

            //Used mainly for hidden sectors
            InitActiveSectors(campaignID);

            //Generate sector tabs
            foreach (var sector in campaignsService.GetSectors(currentCampaignID))
            {
                // A tab is made for every sector, locked or not. The second argument to Populate
                // is true when the sector is not in activeSectors.
                var sectorTabItemOrg = Instantiate(sectorTabItemOrgPrefab);
                // SetParent here keeps world position, so the local scale is reset to one
                // afterwards.
                sectorTabItemOrg.transform.SetParent(sectorTabItemOrgs.transform);
                sectorTabItemOrg.transform.localScale = UnityEngine.Vector3.one;
                sectorTabItemOrg.Populate(sector, !IsSectorActive(sector.id), this);
                sectorTabItemOrg.toggle.group = sectorsToggleGroup;

                sectorTabItemsQuickRef.Add(sector.id, sectorTabItemOrg);
            }                 

			// A tab is switched on only when at least one sector is active. With none active, no
			// sector panel is shown.
			if (activeSectors.Count > 0)
			{
				string bestSectorId = null;

                string lastVisitedMissionId = campaignsService.GetLastVisitedMissionId(campaignID);

                MissionDefinitionInfo lastVisitedMissionDefInfo = campaignsService.GetMissionInfo(lastVisitedMissionId);

                // Priority: first the sector named in the parameters, then the sector of the last
                // visited mission, then the last active sector. Each of the first two is used only
                // if a tab exists for it.
                if (!string.IsNullOrEmpty(currentCampaignViewParams.sectorID) && sectorTabItemsQuickRef.ContainsKey(currentCampaignViewParams.sectorID))
				{
					bestSectorId = currentCampaignViewParams.sectorID;
				}
				else if (!string.IsNullOrEmpty(lastVisitedMissionId) && sectorTabItemsQuickRef.ContainsKey (lastVisitedMissionDefInfo.sectorID))
				{
					bestSectorId = lastVisitedMissionDefInfo.sectorID;
				}
				else
				{
					// For example, with sectors s1 to s4 where only s1 and s2 are active, and no
					// hint from either source, s2 is chosen.
					bestSectorId = activeSectors [activeSectors.Count - 1];
				}

				if (sectorTabItemsQuickRef.ContainsKey (bestSectorId))
				{
					// The audio flag is set before isOn, so it is already in place when the toggle
					// change is handled.
					sectorTabItemsQuickRef [bestSectorId].ignoreToggleAudio = true;
					sectorTabItemsQuickRef [bestSectorId].toggle.isOn = true;
				}
			}

            // The HUD is refreshed after the tabs, so it sees the new campaign state.
            if (campaignHUDOrg != null)
            {
                campaignHUDOrg.Populate(this);
            }
        }

        /// <summary>
        /// Shows the panel of one sector and hides the previously shown one. A null or empty sector
        /// id does nothing.
        /// </summary>
        protected void PopulateSector(string sectorId, string missionId)
        {
            if (string.IsNullOrEmpty(sectorId))
            {
                return;
            }

            //Deactivate previous sectorItem
            if (!string.IsNullOrEmpty(selectedSectorId) && sectorItemsQuickRef.ContainsKey(selectedSectorId))
            {
                // Populate replaces the dictionary, so a selection left over from the previous
                // campaign is not found here. Its panel was already destroyed by Populate.
                sectorItemsQuickRef[selectedSectorId].gameObject.SetActive(false);
            }

            selectedSectorId = sectorId;

            // Each panel is built once per Populate, cached, and kept inactive until it is shown
            // below.
            if (!sectorItemsQuickRef.ContainsKey(sectorId))
            {
                var sectorItemOrg = Instantiate(sectorItemOrgPrefab);
                sectorItemOrg.view = this;
                // Passing false keeps local position, rotation and scale, so the panel is laid out
                // relative to its container.
                sectorItemOrg.transform.SetParent(sectorItemOrgs, false);
                sectorItemOrg.transform.localScale = UnityEngine.Vector3.one;
                sectorItemOrg.Populate(campaignsService.GetSectorInfo(sectorId), null, this);

                sectorItemsQuickRef.Add(sectorId, sectorItemOrg);
                sectorItemOrg.gameObject.SetActive(false);
            }

            var activeSector = sectorItemsQuickRef[sectorId];
            if (activeSector != null)
            {
                // The mission is selected before the panel is activated, and the progression line
                // is drawn only after the panel becomes active.
                activeSector.SetSelectedMission();

                activeSector.gameObject.SetActive(true);
                activeSector.DrawProgressionLine();
            }
        }

        /// <summary>
        /// Looks the id up in the list made by InitActiveSectors, so the answer is only as current
        /// as the last Populate.
        /// </summary>
        public bool IsSectorActive(string sectorId)
        {
            return activeSectors.Contains(sectorId);
        }

        public void OnSectorSelected(string sectorId)
        {
            PopulateSector(sectorId, null);
        }

        /// <summary>
        /// Builds a one-button popup. Its text is the localized locked message, formatted with the
        /// sector's required level and the description of the mission that unlocks the sector.
        /// </summary>
        public void OnLockedSectorSelected(string sectorId)
        {
            Debug.Log("Locked Sector selected " + sectorId);

            var sectorInfo = campaignsService.GetSectorInfo(sectorId);
            int requiredLevel = sectorInfo.requiredPlayerLevel;

            var mission = campaignsService.GetMissionThatUnlocksSector(sectorId); 
            string missionDesc = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(mission));

            Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
            popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Campaign.LockedTitle");
            popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Campaign.LockedText", new List<string>() {requiredLevel.ToString(), missionDesc});

            showPopup1Signal.Dispatch(popupInfo);
        }

        ///NAVIGATIONAL METHODS
        //NavBack
        public bool OnNavBackButtonTriggered()
        {
            // Hides the view and returns true to the caller.
            Hide();
            return true;
        }

        //Nav Store
        public void OnNavStoreButton()
        {
            // During the mandatory tutorial flow the store cannot be opened, and no sound is
            // played.
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            // Closing the store calls OnStoreClosed, which shows this view again with its previous
            // parameters.
            StoreViewParams viewParams = new StoreViewParams(true, OnStoreClosed, string.Empty);
            showStoreSignal.Dispatch(viewParams);
        }

        public void OnGetMoreEnergy()
        {
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            // Opens a quick purchase for the product that refreshes energy. Its close callback
            // sends the campaign-entered tutorial trigger.
            QuickPurchasePopupViewParams viewParams = new QuickPurchasePopupViewParams();
            viewParams.productID = gameRulesService.GetEnergyRefreshStoreProductID();
            viewParams.callback = OnPopupClosed;
            showQuickPurchasePopupViewSignal.Dispatch(viewParams);
        }

        public void OnSimDetails()
        {
            showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams(){itemId = "SimTicket"});  
        }

        public void OnEnergyDetails()
        {
            showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams(){itemId = MonocleGameConstants.GetBonusEnergyItemName()});  
        }

        /// <summary>
        /// Sends the campaign-entered trigger again, so the tutorial can continue after a popup is
        /// closed.
        /// </summary>
        public void OnPopupClosed()
        {
            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CampaignViewEntered); 
        }

        public void OnStoreClosed()
        {
            Show(null);
        }

        /// <summary>
        /// Only reacts when the toggle is turned on and the mode really changes, so turning it off,
        /// or re-selecting the current mode, does nothing.
        /// </summary>
        public void OnNormalToggleValueChanged(bool isSelected)
        {
            Debug.Log("OnNormalToggleValueChanged+++ " + isSelected);
            if (isSelected && currentMode != CAMPAIGN_MODE.NORMAL)
            {
                UpdateDifficultyMode(CAMPAIGN_MODE.NORMAL);
            }
        }

        public void OnHardToggleValueChanged(bool isSelected)
        {
            // During the mandatory flow the request is routed to the normal handler.
            // UpdateDifficultyMode also returns early in that phase, so the mode does not change.
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                OnNormalToggleValueChanged(true);
                return;
            }

            Debug.Log("OnHardToggleValueChanged+++ " + isSelected);
            if (isSelected && currentMode != CAMPAIGN_MODE.HARD)
            {
                UpdateDifficultyMode(CAMPAIGN_MODE.HARD);
            }
        }

        public void OnCampaignDifficultyButton()
        {
        }

        /// <summary>
        /// Hard mode needs two things: the mission that unlocks the first "c2" sector must be
        /// completed, and the player must reach that sector's level. For example, with the mission
        /// completed but level 9 against a requirement of 10, the result is false.
        /// </summary>
        protected bool IsHardModeUnlocked()
        {
            IEnumerable<SectorDefinitionInfo> hardModeSectors = campaignsService.GetSectors("c2");
            //Only the first hard mode mission/sector unlocks the campaign for now.
            SectorDefinitionInfo firstHardModeSector = hardModeSectors.First();
            var mission = campaignsService.GetMissionThatUnlocksSector(firstHardModeSector.id);
            int sectorReqLevel = firstHardModeSector.requiredPlayerLevel;

            if (!playerService.HasCompletedMission(mission.id) || playerService.GetPlayerLevel() < sectorReqLevel)
            {
                return false;
            }
            return true;          
        }

        /// <summary>
        /// Switches the difficulty. While hard mode is locked, it shows a popup instead and puts
        /// the toggles back.
        /// </summary>
        protected void UpdateDifficultyMode(CAMPAIGN_MODE targetMode)
        {
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }

            // Callers only pass a mode different from the current one, so coming from NORMAL this
            // branch catches an attempt to enter a locked hard mode.
            if (currentMode == CAMPAIGN_MODE.NORMAL && !IsHardModeUnlocked())
            {
                IEnumerable<SectorDefinitionInfo> hardModeSectors = campaignsService.GetSectors("c2");
                //Only the first hard mode mission/sector unlocks the campaign for now.
                SectorDefinitionInfo firstHardModeSector = hardModeSectors.First();
                int requiredLevel = firstHardModeSector.requiredPlayerLevel;
                var mission = campaignsService.GetMissionThatUnlocksSector(firstHardModeSector.id);
                string missionDesc = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(mission));

                Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();

                popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Campaign.LockedTitle");
                // The popup uses the same locked-text key as a locked sector, formatted with the
                // level and mission that unlock the first hard sector.
                popupInfo.descriptionText =LocalizationManager.GetInstance().GetString("kLang_Campaign.LockedText", new List<string>() {requiredLevel.ToString(), missionDesc});

                showPopup1Signal.Dispatch(popupInfo);

                // Turns the normal toggle back on, so the UI does not stay on hard while the mode
                // is still NORMAL.
                normalDifficulty.isOn = true;

                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
                return;
            }
            else
            {
                // Assigning currentMode repopulates the view through its setter before the
                // tutorial trigger and the sound.
                currentMode = targetMode;

                if(currentMode == CAMPAIGN_MODE.HARD)
                {
                    ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CampaignHardModeEntered);
                }
                    
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Select);
            }
        }

        public void OnCardThumbnailDetails(CardStateInfo csi)
        {
			// The click sound plays before the tutorial check, so it is heard even when the
			// details popup is blocked.
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            if(ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }

			ShowInventoryItemDetailsParams viewParams = new ShowInventoryItemDetailsParams();
			viewParams.cardStateInfo = csi;
			showInventoryItemDetailsPopupViewSignal.Dispatch(viewParams);
        }

		public void OnItemThumbnailDetails(string itemID)
		{
			// As with card details, the sound comes before the mandatory-flow check.
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            if(ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }

			ShowInventoryItemDetailsParams viewParams = new ShowInventoryItemDetailsParams();
			viewParams.itemId = itemID;
			showInventoryItemDetailsPopupViewSignal.Dispatch(viewParams);			
		}

        public void OnNavBackButton()
        {
            // Back navigation is blocked for the whole mandatory flow. Outside it, a dismiss sound
            // plays and the nav-back signal is sent with true.
            if(ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);

            navBackButtonTriggered.Dispatch(true);
        }

        public void OnNavHomeButton()
        {
            // During the mandatory flow the home button still works, but only when the current
            // tutorial step highlights that button.
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                var element = ftueManagerService.GetHighlightedElement();
                if (element != FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton)
                {
                    return;
                }
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
            homeButtonTriggered.Dispatch();
        }

        /// Attaches Highlight UI Element to Component
        public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
        {
            // Nothing is sent back while the view is inactive, because its elements are not on
            // screen.
            if (!gameObject.activeSelf)
            {
                return;
            }

            RectTransform rectTransform = null;
            // Each handled element gets its own mask shape: rectangles for the start-mission and
            // hard buttons, a circle for the home button. The start-mission target is the battle
            // button of the currently selected sector's panel.
            switch (highlight.highlightElement)
            {
                case FtueSequenceStepHighlight.HighlightElements.CampaignView_StartMissionButton:
                    var sectorItemOrg = sectorItemsQuickRef[selectedSectorId];
                    rectTransform = sectorItemOrg.battleButton.GetComponent<RectTransform>();
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                    break;
                case FtueSequenceStepHighlight.HighlightElements.CampaignView_HardButton:
                    rectTransform = hardDifficulty.GetComponent<RectTransform>();
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                    break; 
                case FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton:
                    rectTransform = campaignHUDOrg.homeButtonRectTransform;
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
                    break;
            }

            // The callback runs only when a target was found. For an element not handled in the
            // switch, the caller hears nothing back.
            if (rectTransform != null)
            {
                highlight.element = rectTransform;
                callback(highlight);
            }
        }

        /// <summary>
        /// The HUD is repopulated only while the view is active and has a HUD assigned. Changes
        /// that arrive while it is hidden are picked up by the next Populate.
        /// </summary>
        public void OnPlayerModelUpdated()
        {
            if (this.gameObject.activeSelf && campaignHUDOrg != null)
            {
                campaignHUDOrg.Populate(this);
            }
        }
    }
}
