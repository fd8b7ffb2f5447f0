/*
 * Runs the squad selection screen shown before a mission, or with no mission for the PvP and
 * squad-defense case. Show stores the caller's parameters, populates the HUD, party and
 * mission-detail panels, auto-fills the squad and calls RebuildPage. RebuildPage recomputes the
 * eligible card list and the battle button state, and every selection change calls it again. An
 * optional borrow step hides the main panels until OnBorrowCardSelected stores a borrowed card and
 * refills the squad. Finishing dispatches the back signal and passes the mission, selected party
 * and borrowed card to Show's callback. During the mandatory FTUE flow, most taps are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine; 
using UnityEngine.UI;
using TMPro;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
 
 
    /// <summary>
    /// Squad Selection Page (formation)
    /// </summary>
    public class SquadSelectionView : View, IGameComponent<SquadSelectionViewParams>, HideableGameComponent
    {
        #region Public Properites
		/// <summary>
		/// These services and signals are filled by the framework's [Inject] binding. This class
		/// only reads them, starting with Show, so they must be bound before the view is shown.
		/// </summary>
		[Inject]
		public PlayerService playerService {get; set;}

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }
        
		[Inject]
		public CardRulesService cardRulesService {get; set;}

		[Inject]
		public NavBackButtonTriggered<bool> navBackButtonTriggered {get; set;}

		[Inject]
		public HomeButtonTriggeredSignal homeButtonTriggered {get; set;}

		[Inject]
		public ShowStorePanel<StoreViewParams> showStoreSignal {get; set;}

		[Inject]
		public GameRulesService gameRulesService {get; set;}

		[Inject]
		public EquipmentRulesService equipmentRulesService {get; set;}
        
        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        [Inject]
        public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal { get; set; }        

		[Inject]
		public CampaignsService campaignsService {get; set;}

        [Inject]
        public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }

        [Inject]
        public ShowCardDetailsViewSignal<CardDetailsViewParams> showCardDetailsViewSignal { get; set; }

		[Inject]
		public ResetGuildBorrowCountSignal<ResetGuildBorrowCountParams> resetGuildBorrowCountSignal {get; set;}

		[Inject]
		public StartMissionSignal<StartMissionParams> startMissionSignal {get; set;}

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal {get; set;}

		[Inject]
		public TimeService timeService {get; set;}

		[Inject]
		public MonocleAssetsManagementService assetsMgtService {get; set;}

		[Inject]
		public SharedLootService lootService {get; set;}

		[Inject]
		public SetRulesService setRulesService {get; set;}

		[Inject]
		public GuildRulesService guildRulesService {get; set;}

		[Inject]
		public ShowGuildViewSignal<NoParams> showGuildViewSignal {get; set;}

		[Inject]
		public FtueManagerService ftueManagerService {get; set;}

		[Inject]
		public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal {get; set;}

        [Inject]
        public TelemetryService telemetryService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }
        #endregion

        #region Public Functions
        /// <summary>
        /// Scene references assigned in the Unity inspector. Show null-checks the HUD, party and
        /// mission-detail panels, but RebuildPage and the borrow methods use every panel and battle
        /// button widget directly, so all of them must be wired.
        /// </summary>
        public SquadSelectionHUDOrg squadSelectionHUDOrg;
        public MissionDetailsOrg missionDetailsOrg;
        public CharcterScrollPanelOrg availableSelectionOrg;
        public SelectedPartyPanelOrg selectedPartyPanelOrg;
        public BorrowHeroPanelOrg borrowHeroPanelOrg;

        public Button clearSquadButton;
        public Button battleButton;
        public TMP_Text battleButtonRequirementsTitle;
        public TMP_Text battleButtonCostTitle;
        public Image battleButtonCostIcon;

        public TMP_Text instructionsLabel;
        public TMP_Text squadPower;
        #endregion

        /// <summary>
        /// Null when the screen opens without a mission. A null value selects the PvP or
        /// squad-defense rules in AutoFillSquadSlots, RebuildPage and OnBattle.
        /// </summary>
        protected MissionDefinitionInfo currentMissionInfo;
        /// <summary>
        /// Read only to hand its cards to the mission details panel as the enemy list.
        /// </summary>
        protected PvpLeaderboardEntryInfo leaderboardEntryInfo;
        /// <summary>
        /// Taken from Show's parameters and invoked when selection finishes. It receives the
        /// mission (possibly null), the list returned by GetSelectedParty, and the borrowed card,
        /// which is null when none was chosen.
        /// </summary>
        protected Action<MissionDefinitionInfo, List<string>, BorrowCardInfo> selectionCompleteCallback;
        protected StringBuilder energyAmountValue = new StringBuilder(16);
        /// <summary>
        /// The card chosen in the borrow panel, cleared on each Show. While it is set, the player's
        /// own card with the same definition id is kept out of the available list and cannot be
        /// added to the squad.
        /// </summary>
        private BorrowCardInfo borrowed;
        /// <summary>
        /// Set name from Show's parameters. GetMissionElementTag uses it to find the element tag
        /// that drives card highlighting.
        /// </summary>
        protected string setName;

        // Initialization
        public virtual void Init()
        {
        }


		/// <summary>
		/// Order matters here. The mission, leaderboard and callback fields are stored before any
		/// panel is populated, because the Get...Params builders read them. AutoFillSquadSlots runs
		/// before the final RebuildPage so the available list excludes the auto-selected cards and
		/// the battle button reflects the filled squad.
		/// </summary>
		public void Show(SquadSelectionViewParams signalParams)
		{
			gameObject.SetActive (true);

            // Resetting the borrow state first means a previous visit's borrowed card is neither
            // displayed nor excluded from the card list.
            borrowHeroPanelOrg.Hide();
            borrowed = null;

			this.instructionsLabel.text = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.Instructions");
            setName = signalParams.setName;

            this.selectionCompleteCallback = signalParams.selectionCompleteCallback;
            this.currentMissionInfo = signalParams.missionDefinitionInfo;
            this.leaderboardEntryInfo = signalParams.pvpLeaderboardEntryInfo;

            if (squadSelectionHUDOrg != null)
            {
                squadSelectionHUDOrg.Populate(GetHUDOrgParams());
            }

            if (selectedPartyPanelOrg != null)
            {
                SelectedPartyPanelOrgParams spParams = GetSelectedPartyPanelOrgParams();
                // Assigned on every Show because the params object is cached, so it would
                // otherwise keep the previous visit's tag. The value is null when the set is
                // unknown or has no tags.
                spParams.targetElementTag = GetMissionElementTag(setName);

                selectedPartyPanelOrg.Populate(spParams);
            }

            if (missionDetailsOrg != null)
            {
                missionDetailsOrg.Populate(GetMissionDetailsOrgParams());
            }

            AutoFillSquadSlots();

            RebuildPage();

            // There are three outcomes. If borrowing is allowed outside the mandatory flow, the
            // borrow panel covers the screen and the skip-or-trigger step moves to
            // OnBorrowCardSelected. Otherwise battle either starts at once or the FTUE is told the
            // screen was entered. In the mandatory flow the borrow panel never appears, even with
            // canBorrowCards set.
            if (signalParams.canBorrowCards && !ftueManagerService.IsInMandatoryFlowPhase())
            {
                ShowBorrowHeroPanel();
            }
            else if (!ftueManagerService.IsInMandatoryFlowPhase())
            {
                // When the player skips squad select and the auto-filled squad meets the battle
                // requirements, it goes straight to OnBattle and the player never sees it.
                if(playerService.ShouldSkipSquadSelect() && battleButton.interactable)
                {
                    OnBattle();
                }
                else
                {
                    ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.SquadSelectionViewEntered);
                }
            }
            else
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.SquadSelectionViewEntered);
            }
        }

		/// <summary>
		/// Only deactivates the object. The party, borrowed card and mission fields keep their
		/// values until the next Show resets them.
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive (false);
		}

        /// <summary>
        /// A single cached instance is returned by every call, and each call rewrites its fields. A
        /// change made by a caller, such as ShowBorrowHeroPanel setting showAllyGroup, lasts until
        /// the next call.
        /// </summary>
        private SquadSelectionHUDOrgParams _hudOrgParams;
        public SquadSelectionHUDOrgParams GetHUDOrgParams()
        {
            if (_hudOrgParams == null)
            {
                _hudOrgParams = new SquadSelectionHUDOrgParams();
            }

            _hudOrgParams.assetsMgtService = this.assetsMgtService;
            _hudOrgParams.playerService = this.playerService;            
            // Reset to false on every call, so repopulating the HUD after the borrow step hides
            // the ally group again. ShowBorrowHeroPanel sets it to true after fetching these
            // params.
            _hudOrgParams.showAllyGroup = false;

            return _hudOrgParams;
        }

        /// <summary>
        /// Also a cached instance that every call refills from the current fields.
        /// currentMissionInfo may be null here in the no-mission case.
        /// </summary>
        private MissionDetailsOrgParams _missionDetailsOrgParams;
        public MissionDetailsOrgParams GetMissionDetailsOrgParams()
        {
            if (_missionDetailsOrgParams == null)
            {
                _missionDetailsOrgParams = new MissionDetailsOrgParams();
            }
			_missionDetailsOrgParams.assetsMgtService = assetsMgtService;
			_missionDetailsOrgParams.playerService = playerService;
			_missionDetailsOrgParams.cardDefinitionService = this.cardDefinitionService;
			_missionDetailsOrgParams.assetsMgtService = assetsMgtService;
			_missionDetailsOrgParams.lootService = this.lootService;
			_missionDetailsOrgParams.setRulesService = this.setRulesService;
			_missionDetailsOrgParams.equipmentRulesService = equipmentRulesService;
			_missionDetailsOrgParams.cardRulesService = cardRulesService;
			_missionDetailsOrgParams.campaignService = campaignsService;
			_missionDetailsOrgParams.currentMissionInfo = currentMissionInfo;
            // The thumbnail callbacks route back to this view, so the mandatory-flow guard and the
            // details popup are applied in one place.
            _missionDetailsOrgParams.onCardThumbnailDetailsCallback = this.OnCardThumbnailDetails;
            _missionDetailsOrgParams.onItemThumbnailDetailsCallback = this.OnItemThumbnailDetails;
            _missionDetailsOrgParams.setName = setName;
            // pvpEnemies is written only when Show received a leaderboard entry.
            if (leaderboardEntryInfo != null)
            {
                _missionDetailsOrgParams.pvpEnemies = leaderboardEntryInfo.cards;
            }
            return _missionDetailsOrgParams;
        }

        private SelectedPartyPanelOrgParams _selectedPartyPanelOrgParams;
        public SelectedPartyPanelOrgParams GetSelectedPartyPanelOrgParams()
        {
            if (_selectedPartyPanelOrgParams == null)
            {
                _selectedPartyPanelOrgParams = new SelectedPartyPanelOrgParams();
            }
            _selectedPartyPanelOrgParams.assetsMgtService = assetsMgtService;
            _selectedPartyPanelOrgParams.currentMissionInfo = currentMissionInfo;
            // Taps on the party panel come back through these two callbacks. A normal slot removes
            // that card from the squad; the borrowed slot reopens the borrow panel.
            _selectedPartyPanelOrgParams.OnUsedCharacterSelected = this.OnUsedCharacterSelected;
            _selectedPartyPanelOrgParams.OnBorrowedHeroSelected = this.OnBorrowedSlotSelected;

            _selectedPartyPanelOrgParams.cardDefinitionService = this.cardDefinitionService;
            _selectedPartyPanelOrgParams.equipmentRulesService = this.equipmentRulesService;
            _selectedPartyPanelOrgParams.cardRulesService = this.cardRulesService;

            _selectedPartyPanelOrgParams.showCardDetailsViewSignal = this.showCardDetailsViewSignal;
            // The party panel also receives a reference to the available-card scroll panel.
            _selectedPartyPanelOrgParams.availableSelectionOrg = this.availableSelectionOrg;
            
            return _selectedPartyPanelOrgParams;
        }

        private CharcterScrollPanelOrgParams _characterScrollPanelOrgParams;
        public CharcterScrollPanelOrgParams GetAvailableSelectionParams()
        {
            if (_characterScrollPanelOrgParams == null)
            {
                _characterScrollPanelOrgParams = new CharcterScrollPanelOrgParams();
            }
			_characterScrollPanelOrgParams.assetsMgtService = assetsMgtService;
			_characterScrollPanelOrgParams.playerService = playerService;
			_characterScrollPanelOrgParams.cardDefinitionService = cardDefinitionService;
			_characterScrollPanelOrgParams.ftueManagerService = ftueManagerService;
			_characterScrollPanelOrgParams.cardRulesService = cardRulesService;
			_characterScrollPanelOrgParams.equipmentRulesService = equipmentRulesService;
            // A tap in the scroll panel reports a name, which OnScrollCharCallback resolves to the
            // player's card state before applying the selection checks.
            _characterScrollPanelOrgParams.onScrollCharCallback = OnScrollCharCallback;
            _characterScrollPanelOrgParams.onlyBadgeForTraining = false;
            _characterScrollPanelOrgParams.useBufferImages = true;
            _characterScrollPanelOrgParams.highlightElementCompatibility = true;
            return _characterScrollPanelOrgParams;
        }

        /// <summary>
        ///  Send an array of CardStateInfo to the UI, and it assigns the characters to the empty blocks
        /// </summary>
        private void AutoFillSquadSlots()
        {
            // Fills the empty party in priority order: the fixed tutorial card during the
            // mandatory flow, then the cards last used for this campaign (or for PvP with no
            // mission), then the player's full card list until the panel is full. Each candidate
            // goes through OnUnusedCharacterSelected, so the mission checks and the borrowed-card
            // exclusion apply, and each attempt rebuilds the page. For example, if two remembered
            // cards qualify, they take the first slots and the rest come from GetCardList.
            selectedPartyPanelOrg.ClearAll();

            if ( ftueManagerService.IsInMandatoryFlowPhase() ) {
                // Fetched by a fixed card id and tried before the remembered cards. It joins
                // whenever the panel has room and the card passes the mission checks.
                CardStateInfo harper = playerService.GetCardStateInfo ("card_Magus");
                if (!selectedPartyPanelOrg.IsFull() && !selectedPartyPanelOrg.Contains(harper))
                {
                    this.OnUnusedCharacterSelected(harper);
                }
            }

            if (currentMissionInfo == null)
            {
                // If no previous PvP list is returned (null), this step is skipped and filling
                // relies on the full card list.
                List<CardStateInfo> prevCardsList = playerService.GetPrevCharactersUsedForPvP();
                if (prevCardsList != null)
                {
                    var cardList = playerService.GetPrevCharactersUsedForPvP();
                    foreach(var card in cardList)
                    {
                        if (!selectedPartyPanelOrg.IsFull() && !selectedPartyPanelOrg.Contains(card))
                        {
                            this.OnUnusedCharacterSelected(card);
                        }
                    }
                }
            }
            else
            {
                // The remembered cards are looked up by the id of the campaign that contains the
                // mission, so every mission of one campaign starts from the same remembered squad.
                string missionId = campaignsService.GetCampaignForMission(currentMissionInfo.id).id;
                var cardList = playerService.GetPrevCharactersUsedForCampaign(missionId);
                foreach(var card in cardList)
                {
                    if (!selectedPartyPanelOrg.IsFull() && !selectedPartyPanelOrg.Contains(card))
                    {
                        this.OnUnusedCharacterSelected(card);
                    }
                }
            }

            // fill the rest if there are any missing
            var defaultCardList = playerService.GetCardList();
            // Tops up the party when the remembered squad is shorter than the panel or some of its
            // cards failed the mission checks. The Contains test keeps cards already placed from
            // being added twice.
            for (int i = 0; i < defaultCardList.Count; i++)
            {
                if (!selectedPartyPanelOrg.IsFull() && !selectedPartyPanelOrg.Contains(defaultCardList[i]))
                {
                    this.OnUnusedCharacterSelected(defaultCardList[i]);
                }
            }
        }

        /// <summary>
        /// Called when the squad or the available charcters need updating, builds the available array, 
        /// Level,Affinity and Required Cards compatibilities are checked here before allowing 
        /// </summary>
        public void RebuildPage()
        {
            //Array listing all available cards  
            ReadOnlyCollection<CardStateInfo> allOwnedCardsAvailable = playerService.GetCardList();
            // Maps each eligible, unselected owned card to its rating with equipment, which serves
            // as the sort key below.
            var dictionaryCards = new Dictionary<CardStateInfo, int>();
            foreach (CardStateInfo aCardFromAll in allOwnedCardsAvailable)
            {
                // Cards already selected for the squad are skipped
                if (selectedPartyPanelOrg.Contains(aCardFromAll)) { continue; }
                // The owned copy of the borrowed card is also hidden. It is matched by comparing
                // the borrowed card id with the definition id.
                if(borrowed != null && borrowed.card.cardID.Equals(aCardFromAll.cardDefinitionID)) {continue;}
                // An extra check to prevent affinity/level/required from being crossed
                bool cardHasRequiredTag = true;
                bool cardHasRequiredLevel = true;
                bool cardHasRequiredEvolution = true;
                CardDefinitionInfo cardDefinitionInfo = cardDefinitionService.GetCardDefinition(aCardFromAll.cardDefinitionID);
                // Without a mission every remaining card is eligible. With one, a card needs at
                // least one required tag, a level derived from its XP at or above minLevel, and an
                // evolution level at or above minEvo; OnUnusedCharacterSelected applies the same
                // tests.
                if(currentMissionInfo!=null)
                {
                    cardHasRequiredTag = cardDefinitionInfo.DoesCardHaveAnyTags(currentMissionInfo.requiredTags);
                    cardHasRequiredLevel = (cardRulesService.GetLevelForXP(aCardFromAll.xp) >= currentMissionInfo.minLevel);
                    cardHasRequiredEvolution = (aCardFromAll.evoLevel >= currentMissionInfo.minEvo);
                }
                if ( cardHasRequiredLevel && cardHasRequiredTag && cardHasRequiredEvolution){
                    dictionaryCards.Add(aCardFromAll, aCardFromAll.GetRatingWithEquipment());
                }
            }
            List<string> availableCards = new List<string>();
            List<KeyValuePair<CardStateInfo, int>> availableCardsSorted = dictionaryCards.ToList();
            // Sorts by rating, highest first, because pair2 is compared to pair1. For example,
            // ratings 900, 1500 and 1200 list as 1500, 1200, 900. List.Sort is not stable, so
            // cards with equal ratings may appear in any order.
            availableCardsSorted.Sort((KeyValuePair<CardStateInfo, int> pair1, KeyValuePair<CardStateInfo, int> pair2) => { return pair2.Value.CompareTo(pair1.Value); });
            for (int i = 0; i < availableCardsSorted.Count; i++)
            {
                availableCards.Add(availableCardsSorted[i].Key.cardDefinitionID);
            }
            CharcterScrollPanelOrgParams characterView = GetAvailableSelectionParams();
            characterView.filteredCardList = availableCards;
            // The scroll panel is repopulated on every call with only the ids of eligible cards,
            // in rating order.
            characterView.targetedElementTag = GetMissionElementTag(setName);
            availableSelectionOrg.Populate(characterView);

            // check empty slots in the squads and compare them with required character on the mission side
            battleButtonRequirementsTitle.gameObject.SetActive(false);

            if (currentMissionInfo != null)
            {
                // At least two characters are required even when the mission asks for fewer:
                // minCharacters 1 gives 2, while minCharacters 3 gives 3.
                int requiredCharacters = Math.Max(currentMissionInfo.minCharacters, 2);
                if (requiredCharacters > selectedPartyPanelOrg.numAssignedChars)
                {
                    // not enough characters in the squad :(
                    battleButtonRequirementsTitle.text = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.RequiredCharacters", new List<string>() { requiredCharacters.ToString() });
                    battleButton.interactable = false;
                    battleButtonCostTitle.gameObject.SetActive(false);
                    battleButtonCostIcon.gameObject.SetActive(false);
                    battleButtonRequirementsTitle.gameObject.SetActive(true);
                }
                else if (selectedPartyPanelOrg.GetTagCharacter() == null)
                {
                    // no tag character assigned
                    battleButtonRequirementsTitle.text = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.RequiresConduit");
                    battleButton.interactable = false;
                    battleButtonCostTitle.gameObject.SetActive(false);
                    battleButtonCostIcon.gameObject.SetActive(false);
                    battleButtonRequirementsTitle.gameObject.SetActive(true);
                }
                else
                {
                    // mission and squad requirements are met
                    battleButtonCostTitle.text = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.Battle");
                    int missionEnergyCost = campaignsService.GetEnergyCostForMission(currentMissionInfo.id);
                    battleButtonCostTitle.gameObject.SetActive(true);
                    battleButtonCostIcon.gameObject.SetActive(true);
                    battleButtonRequirementsTitle.gameObject.SetActive(false);

                    // The cost is appended to the battle label, and the icon is shown, only for a
                    // positive cost. A cost of 0 leaves just the battle text.
                    if (missionEnergyCost > 0)
                    {
                        battleButtonCostIcon.gameObject.SetActive(true);
                        battleButtonCostTitle.text = battleButtonCostTitle.text + " " + missionEnergyCost.ToString();
                    }
                    else
                    {
                        battleButtonCostIcon.gameObject.SetActive(false);
                    }

                    battleButton.interactable = true;
                }

            }
            else
            {
                // Squad defense case
                int requiredCharacters = 2;
                // Without a mission the count is fixed at two and no cost is shown. The
                // requirements label stays visible, holding either the requirement or the battle
                // text, and no tag character is checked.
                battleButtonCostTitle.gameObject.SetActive(false);
                battleButtonCostIcon.gameObject.SetActive(false);
                if (selectedPartyPanelOrg.numAssignedChars < requiredCharacters)
                {
                    battleButtonRequirementsTitle.text = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.RequiredCharacters", new List<string>() { requiredCharacters.ToString() });
                    battleButton.interactable = false;
                }
                else {
                    battleButtonRequirementsTitle.text = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.Battle");
                    battleButton.interactable = true;
                }
                battleButtonRequirementsTitle.gameObject.SetActive(true);
            }
            // squadPower is optional. The party rating is passed through the game's large-number
            // formatter.
            if (squadPower != null)
            {
                squadPower.text = LocalizationManager.GetInstance().GetString("kLang_PartySelect.Rating") + ": " + MonocleGameConstants.FormatLargeNumber(selectedPartyPanelOrg.GetPartyRating());
            }
            
            // ShowBorrowHeroPanel deactivates three of these panels. The RebuildPage call in
            // OnBorrowCardSelected turns them back on.
            squadSelectionHUDOrg.gameObject.SetActive(true);
            availableSelectionOrg.gameObject.SetActive(true);
            selectedPartyPanelOrg.gameObject.SetActive(true);
            missionDetailsOrg.gameObject.SetActive(true);
        }

        /// <summary>
        /// Ignored during the mandatory flow. Otherwise it opens the inventory details popup for
        /// the card and plays a click sound.
        /// </summary>
        public void OnCardThumbnailDetails(CardStateInfo csi)
        {
            if (ftueManagerService.IsInMandatoryFlowPhase()) { return; }
            ShowInventoryItemDetailsParams showParams = new ShowInventoryItemDetailsParams();
            showParams.cardStateInfo = csi;
            this.showInventoryItemDetailsPopupViewSignal.Dispatch(showParams);
			AudioManager.GetInstance ().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Click);
        }

        /// <summary>
        /// Works like OnCardThumbnailDetails, but the popup is keyed by item id instead of a card
        /// state.
        /// </summary>
        public void OnItemThumbnailDetails(string itemID)
        {
            if (ftueManagerService.IsInMandatoryFlowPhase()) { return; }
            ShowInventoryItemDetailsParams showParams = new ShowInventoryItemDetailsParams();
            showParams.itemId = itemID;
            this.showInventoryItemDetailsPopupViewSignal.Dispatch(showParams);
			AudioManager.GetInstance ().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Click);
        }

        /// <summary>
        /// Called when a character is selected in the centered characters array
        /// This function will do a bunch of required checks before allowing the operations to go through.
        /// </summary>
        public void OnUnusedCharacterSelected(CardStateInfo csi)
        {
            // A full party rejects the request, and in that case the page is not rebuilt.
            if (selectedPartyPanelOrg.IsFull())
            {
                return;
            }

            // The owned copy of the borrowed hero cannot also join the squad.
            if(borrowed != null && borrowed.card.cardID.Equals(csi.cardDefinitionID)) {return;}

            // Mission Characters check
            CardDefinitionInfo selectedCard = cardDefinitionService.GetCardDefinition(csi.cardDefinitionID);
            bool missionCharRequirementsMet = true; // assumes true in case we are doing PvP.
            bool requiredTag = true;
            bool enoughLevel = true;
            bool enoughEvolution = true;

            // if we are doing Campaign and there is a minimum character requirement, we use this check
            if (currentMissionInfo != null)
            {
                // Mission checks cover tag, level from XP, and evolution. For example, minLevel 10
                // rejects a card whose XP maps to level 9, even when its tag and evolution pass.
                requiredTag = selectedCard.DoesCardHaveAnyTags(currentMissionInfo.requiredTags);
                enoughLevel = cardRulesService.GetLevelForXP(csi.xp) >= currentMissionInfo.minLevel;
                enoughEvolution = csi.evoLevel >= currentMissionInfo.minEvo;
                missionCharRequirementsMet = requiredTag && enoughLevel && enoughEvolution;
            }

            // A card that fails a check is not added, but the page is still rebuilt below.
            if (requiredTag && missionCharRequirementsMet && enoughLevel)
            {
                selectedPartyPanelOrg.SelectParty(csi);
            }

            // Rebuilds after every attempt so the available list, rating and battle button match
            // the party.
            RebuildPage();
        }
		
		/// <summary>
		/// Removes the tapped squad card and rebuilds, so the card returns to the available list if
		/// it passes the mission checks. Blocked in the mandatory flow, which keeps that squad
		/// unchanged.
		/// </summary>
		public void OnUsedCharacterSelected(CardStateInfo csi)
		{
            if (ftueManagerService.IsInMandatoryFlowPhase()) { return; }
            selectedPartyPanelOrg.UnselectParty(csi);
            RebuildPage();
		}

		/// <summary>
		/// Switches the screen into the borrow state. The HUD is repopulated with the ally group
		/// shown, the borrow panel receives the mission id and a callback, and the card list, party
		/// and mission panels are hidden. This requires a mission, because it reads
		/// currentMissionInfo.id.
		/// </summary>
		void ShowBorrowHeroPanel() {
            SquadSelectionHUDOrgParams pParams = GetHUDOrgParams();
            pParams.showAllyGroup = true;
            squadSelectionHUDOrg.Populate(pParams);

			BorrowCardViewParams bcvParams = new BorrowCardViewParams();
			bcvParams.callback = this.OnBorrowCardSelected;
			bcvParams.missionId = currentMissionInfo.id;
            bcvParams.parentSquadSelectionView = this;
			borrowHeroPanelOrg.PopulateAndShow(bcvParams);
            availableSelectionOrg.gameObject.SetActive(false);
            selectedPartyPanelOrg.gameObject.SetActive(false);
            missionDetailsOrg.gameObject.SetActive(false);
		}

		/// <summary>
		/// The choice is stored and given to the party panel before AutoFillSquadSlots, so the
		/// refill skips the owned copy of the borrowed card. RebuildPage then shows the panels
		/// again and recomputes the battle button.
		/// </summary>
		public void OnBorrowCardSelected(BorrowCardInfo borrowedCard) {
			borrowed = borrowedCard;
            selectedPartyPanelOrg.SetBorrowedCard(borrowedCard);
            // GetHUDOrgParams resets showAllyGroup, so this repopulation hides the ally group
            // again.
            squadSelectionHUDOrg.Populate(GetHUDOrgParams());
		
			AudioManager.GetInstance ().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Click);
            AutoFillSquadSlots();
            RebuildPage();
            // This mirrors Show. Outside the mandatory FTUE flow, a skip-squad-select player goes
            // straight to battle when the squad meets the battle requirements. Inside it, the FTUE
            // is told that the screen was entered.
            if (!ftueManagerService.IsInMandatoryFlowPhase())
            {
                if (playerService.ShouldSkipSquadSelect() && battleButton.interactable)
                {
                    OnBattle();
                }
            }
            else
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.SquadSelectionViewEntered);
            }
		}

		public void OnBorrowedSlotSelected(CardStateInfo csi) {
            if (ftueManagerService.IsInMandatoryFlowPhase()) { return; }
            //clear borrowed hero and re-show selection panel
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			// This hides the squad panels again. They return when a newly chosen borrowed card
			// triggers RebuildPage.
			ShowBorrowHeroPanel();
		}

		/// <summary>
		/// Called when Select button is clicked
		/// </summary>
		public void OnSelectButton()
		{
            // Two guards each show a one-button popup and play the error sound: first for an empty
            // party, then for a party without a tag character. The mission's minimum count is left
            // to the battle button state.
            if ( selectedPartyPanelOrg.numAssignedChars <= 0 ) {
    			Panel1ChoiceInfo panelParams = new Panel1ChoiceInfo ();
    			panelParams.confirmButtonText =  LocalizationManager.GetInstance().GetString ("kLang_Button.Ok");
    			panelParams.titleText = LocalizationManager.GetInstance().GetString ("kLang_SquadSelect.NeedACharacterTitle");
    			panelParams.descriptionText = LocalizationManager.GetInstance().GetString ("kLang_SquadSelect.NeedACharacterBody");
    			showPopup1Signal.Dispatch ( panelParams );
    			AudioManager.GetInstance ().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Error); 
                return;
            }

            if ( selectedPartyPanelOrg.GetTagCharacter() == null ) {
                Panel1ChoiceInfo panelParams = new Panel1ChoiceInfo();
                panelParams.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                panelParams.titleText = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.NeedATagCharacterTitle");
                panelParams.descriptionText = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.NeedATagCharacterBody");
                showPopup1Signal.Dispatch(panelParams);
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
                return;
            }

			AudioManager.GetInstance ().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Click);

			// The back signal goes out before the completion callback runs. OnBattle and
			// OnMissionConvoComplete use the same order.
			navBackButtonTriggered.Dispatch(true);
			selectionCompleteCallback.Invoke(currentMissionInfo, selectedPartyPanelOrg.GetSelectedParty(), borrowed);
		}

        /// <summary>
        /// Called from the centered character array, when a character is selected.
        /// </summary>
        public void OnScrollCharCallback(string charName)
        {
            // Resolves the name reported by the scroll panel to the player's card state. The card
            // then goes through the same checks as any other selection.
            CardStateInfo foundCard = playerService.GetCardStateInfo(charName);
            OnUnusedCharacterSelected(foundCard);
        }

        /// <summary>
        /// Hides the view and returns true; no other state is changed.
        /// </summary>
        public bool OnNavBackButtonTriggered()
        {
            this.Hide();
            return true;
        }

        public void OnPlayerModelUpdated()
        {
        }

        #region Motion Triggers
        public void OnBattle()
        {
            // Only an empty squad is refused here. The minimum count and the tag character are
            // enforced through battleButton.interactable, which is set in RebuildPage; the
            // skip-squad-select path checks it before calling this method.
            if ( selectedPartyPanelOrg.numAssignedChars <= 0 ) {
				Panel1ChoiceInfo panelParams = new Panel1ChoiceInfo ();
				panelParams.confirmButtonText =  LocalizationManager.GetInstance().GetString ("kLang_Button.Ok");
				panelParams.descriptionText = "You must assign at least one party member to start a battle";
				panelParams.titleText = "Not enough characters!";
				showPopup1Signal.Dispatch ( panelParams );
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
                return;
            }

			// With a mission, completion waits for the intro conversation to end. Without one,
			// selection completes immediately.
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);

			if (currentMissionInfo != null)
			{
				ShowMissionConversation();
			}
			else
			{
				navBackButtonTriggered.Dispatch(true);
				selectionCompleteCallback.Invoke(currentMissionInfo, selectedPartyPanelOrg.GetSelectedParty(), borrowed);

				// The battle button press is reported to the FTUE after the callback, matching the
				// conversation path.
				ftueManagerService.HandleHighlightedElementTriggered (FtueSequenceStepHighlight.HighlightElements.SquadSelectionView_BattleButton);
			}
        }

        public void ShowMissionConversation()
		{
			// The conversation name is derived from the mission id, and OnMissionConvoComplete
			// runs when the conversation ends.
			ftueManagerService.ShowMissionConversation(MonocleGameConstants.GetMissionIntroConversationName(currentMissionInfo.id), OnMissionConvoComplete);
		}

		public void OnMissionConvoComplete()
		{
			navBackButtonTriggered.Dispatch(true);
			selectionCompleteCallback.Invoke(currentMissionInfo, selectedPartyPanelOrg.GetSelectedParty(), borrowed);

			ftueManagerService.HandleHighlightedElementTriggered (FtueSequenceStepHighlight.HighlightElements.SquadSelectionView_BattleButton);
		}

        public void OnClearSquad()
        {
            // Empties the party, then rebuilds so every eligible card returns to the list. The
            // battle button becomes non-interactive because both branches of RebuildPage require
            // at least two characters.
            if (ftueManagerService.IsInMandatoryFlowPhase()) { return; }
            selectedPartyPanelOrg.ClearAll();
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			RebuildPage();
        }
        #endregion

		#region Nav Buttons
        public void OnNavBackButton()
        {
            // If the borrow panel is open and a card was already borrowed, back only closes the
            // panel and restores the squad panels, keeping that card. If the panel is open with no
            // borrowed card, or closed, back leaves the screen through the signal.
            if (ftueManagerService.IsInMandatoryFlowPhase()) { return; }

            //If Borrow Hero Panel state active, back button returns to squad selection & non-borrowed state
            if (borrowHeroPanelOrg.gameObject.activeSelf && borrowed != null)
            {
                if (squadSelectionHUDOrg != null)
                {
                    // GetHUDOrgParams resets showAllyGroup, so the ally group is hidden again.
                    squadSelectionHUDOrg.Populate(GetHUDOrgParams());
                }
                borrowHeroPanelOrg.Hide();
                availableSelectionOrg.gameObject.SetActive(true);
                selectedPartyPanelOrg.gameObject.SetActive(true);
                missionDetailsOrg.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("OnNavBackButtonTriggered " + borrowHeroPanelOrg.gameObject.activeSelf);
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
                navBackButtonTriggered.Dispatch(true);
            }
        }

        public void OnNavHomeButton()
        {
            if (ftueManagerService.IsInMandatoryFlowPhase()) { return; }
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
            homeButtonTriggered.Dispatch();
        }

		public void OnGetMoreEnergy()
		{
            if (ftueManagerService.IsInMandatoryFlowPhase()) { return; }
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            QuickPurchasePopupViewParams signalParams = new QuickPurchasePopupViewParams();
			// The product id comes from the game rules' energy refresh entry and opens in the
			// quick purchase popup.
			signalParams.productID = gameRulesService.GetEnergyRefreshStoreProductID();
			showQuickPurchasePopupViewSignal.Dispatch(signalParams);
		}
		#endregion

        #region FTUE
		/// <summary>
		/// Answers FTUE highlight requests. Only the battle button is handled, and it gets a
		/// rectangular mask. For any other element the callback is never invoked.
		/// </summary>
		public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, System.Action<FtueSequenceStepHighlight> callback) {
			RectTransform highlightTransform = null;

			switch (highlight.highlightElement) 
            {
                case FtueSequenceStepHighlight.HighlightElements.SquadSelectionView_BattleButton:
                    highlightTransform = battleButton.GetComponent<RectTransform>();
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                    break;
			}

			if (highlightTransform != null) {
				highlight.element = highlightTransform;
				callback (highlight);
			}
		}
        #endregion

        /// <summary>
        /// Pull in the map's selectable tag, so highlighting works for elemental campaigns 
        /// </summary>
        protected string GetMissionElementTag(string setName)
        {
            //Pull in the map's selectable tag, so highlighting works for elemental campaigns
            List<string> setNames = setRulesService.GetSetNames();
            // Returns the first tag of the named set, or null when the set list is missing, the
            // name is absent, or the definition has no tags. The IndexOf lookup yields an equal
            // string, so the definition is fetched by the given name.
            if (setNames != null && setNames.Contains(setName))
            {
                SetDefinition setDefn = setRulesService.GetSetDefinition(setNames[setNames.IndexOf(setName)]);
                if (setDefn != null && setDefn.tags != null && setDefn.tags.Count > 0)
                {
                    return setDefn.tags[0];
                }
            }

            return null;
        }
    }

}
