/*
 * Builds and maintains one event-mission card inside an events screen: PopulateForMissionItem
 * reads mission, sector, campaign, player and loot data through the services exposed by the parent
 * EventsView and fills the labels, lock state, reward list and qualifying-unit list. After that,
 * Update re-evaluates the Battle and Simulate buttons once per second from the player's attempt
 * tickets, showing regeneration or reset countdowns, a purchase prompt or a completed state. The
 * panel switchers act as tabs over the details, locked, rewards and required-units panels. Button
 * handlers do not act directly; they fill a params object and dispatch a signal on the parent
 * view. PopulateForMissionItem must run before the first Update, because every later step reads
 * the parent view and mission it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

namespace  jalvabex.prirovex.monocle
{
    /// <summary>
    /// Per-mission list item; all state below is written by PopulateForMissionItem and then read by
    /// the timed refresh, tab switchers and button handlers.
    /// </summary>
    public class EventMissionItemOrg : MonoBehaviour
    {
		[SerializeField]
        private GameObject missionDetailsPanel;
        [SerializeField]
        private GameObject missionRewardsPanel;
        [SerializeField]
        private GameObject missionRequiredUnitsPanel;
        [SerializeField]
        private GameObject missionLockedPanel;

        [SerializeField]
        private TextMeshProUGUI missionNameLabel;
        [SerializeField]
        private TextMeshProUGUI missionDescLabel;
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
        private Transform rewardsPanelContentParent;
        [SerializeField]
        private SimulateRewardsItemOrg simulateRewardsItemOrgPrefab; 
        [SerializeField]
        private Transform requiredUnitsPanelContentParent;
        [SerializeField]
        private CharacterThumbnailOrg characterThumbnailOrgPrefab;
        [SerializeField]
        private TextMeshProUGUI requirementsTitle;
        [SerializeField]
        private TextMeshProUGUI minLevel;
        [SerializeField]
        private TextMeshProUGUI minSquadSize;
        [SerializeField]
        private CollectionCardStarOrg minEvoLevel;
        
        /// <summary>
        /// Owning view whose services and signals every method uses; null until
        /// PopulateForMissionItem runs.
        /// </summary>
        private EventsView parentEventsView;
        private MissionDefinitionInfo myMissionDefinitionInfo;
        /// <summary>
        /// Ends true only when prerequisites are met and the player reaches the sector's required
        /// level; it drives the Battle button and whether ShowDetails shows the details or the
        /// locked panel.
        /// </summary>
        private bool missionAvailable = false;
        /// <summary>
        /// Set only in the unlocked branch with saved progress, to true when the player holds three
        /// or more stars; UpdateTimedButtonText uses it to re-enable Simulate.
        /// </summary>
        private bool missionSimmable = false;
        /// <summary>
        /// True when the count of the player's valid characters reaches the mission's
        /// minCharacters; gates the Battle button.
        /// </summary>
        private bool hasMinRequiredUnits = false;

        /// <summary>
        /// Seconds left before the next button refresh; it starts at 0, so the first Update
        /// refreshes at once.
        /// </summary>
        private float updateTimer;

        /// <summary>
        /// Fills the whole card for one mission. The order matters: availability and unit counts
        /// are worked out first because the lock branch, button states and requirement colors all
        /// depend on them, and the reward and unit lists are rebuilt from scratch on every call, so
        /// calling it again for another mission replaces the previous content.
        /// </summary>
        public void PopulateForMissionItem(EventsView parent, MissionDefinitionInfo mish)
        {
            parentEventsView = parent;
            myMissionDefinitionInfo = mish;

            // Null when the player has no saved state for this mission; the unlocked branch below
            // then shows zero stars and disables Simulate.
            MissionStateInfo missionStateInfo = parentEventsView.playerService.GetMission(myMissionDefinitionInfo.id);
            missionAvailable = parentEventsView.playerService.MissionPrerequisitesAreMet(myMissionDefinitionInfo.id);
			lockedLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.BattleLocked");

            SectorDefinitionInfo sectorDef = parentEventsView.campaignsService.GetSectorInfo(myMissionDefinitionInfo.sectorID);
            CampaignDefinitionInfo campaignDef = parentEventsView.campaignsService.GetCampaign(sectorDef.campaignID);

            // Number of owned characters the player service counts as valid for this mission,
            // compared against minCharacters for the requirement color, the squad-size label and
            // the Battle button.
            int availableUnits = parent.playerService.CountValidCharactersForMission(myMissionDefinitionInfo);

            if (availableUnits >= myMissionDefinitionInfo.minCharacters)
            {
                hasMinRequiredUnits = true;
            }
            else
            {
                hasMinRequiredUnits = false;
            }

            // Handle 'Simulate Battle' button visibility.
            simulateButton.gameObject.SetActive(campaignDef.canSimulateMissions);
            // Start from the normal label color; the branches below switch it to the disabled
            // color when Simulate cannot be used.
            simulateButtonLabel.color = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;

            if (hasMinRequiredUnits)
            {
                requirementsTitle.color = Color.green;
            }
            else
            {
                requirementsTitle.color = Color.red;
            }

            // The level gate comes from the sector, while the level shown in the label is the
            // mission's minimum card level; the two are separate values.
            int minPlayerLevel = sectorDef.requiredPlayerLevel;
            minLevel.text = LocalizationManager.GetInstance().GetString("kLang_Events.MinLevel", myMissionDefinitionInfo.minLevel.ToString());
            // Shows owned-valid versus required units; for example 2 valid characters on a mission
            // needing 3 gives the localized prefix followed by " 2/3", and the check below colors
            // it red.
            minSquadSize.text = LocalizationManager.GetInstance().GetString("kLang_Events.SquadSize") + " " + availableUnits + "/" + myMissionDefinitionInfo.minCharacters;

            if (availableUnits < myMissionDefinitionInfo.minCharacters)
            {
                minSquadSize.color = Color.red;
            }
            else
            {
                minSquadSize.color = Color.white;
            }

            // The second argument is passed as false to the star widget along with the mission's
            // minimum evolution level.
            minEvoLevel.SetEvoLevel(myMissionDefinitionInfo.minEvo, false);

            missionDescLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.AllLegendsAllowed");

			// The description is the campaign's requirements text, looked up through the key
			// CampaignsService derives from the campaign definition.
			missionDescLabel.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaignReqs(campaignDef));
            // Lock checks run in priority order: unmet prerequisites first, then the sector's
            // player-level requirement, so the locked label always names the first reason that
            // applies.
            if (!parentEventsView.playerService.MissionPrerequisitesAreMet(myMissionDefinitionInfo.id))
            {
                missionStarOrg.SetStarLevel(0);
                lockedLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.PrevMissionNotCompleted");
                missionAvailable = false;
            }
            else if (parentEventsView.playerService.GetPlayerLevel() < minPlayerLevel)
            {
                missionStarOrg.SetStarLevel(0);
                // The required level is passed as the single format argument of the localized
                // string.
                lockedLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.NotAtRequiredLeveLBody", new List<string>() {
                    minPlayerLevel.ToString()
                });
                missionAvailable = false;
            }
            else if(!missionAvailable)
            {
                missionStarOrg.SetStarLevel(0);
            }
            else
            {			
				// Only an unlocked mission reaches this branch, so button interactability here
				// reflects progress and unit count rather than lock state.
				if(missionStateInfo != null)
				{
                    // Simulating needs a three-star clear; for example 2 stars leaves Simulate
                    // non-interactive with a disabled-colored label.
                    missionSimmable = missionStateInfo.stars >= 3;
                    simulateButton.interactable = missionSimmable;
                    if (!missionSimmable)
					{
						simulateButtonLabel.color = MonocleGameConstants.UI_DISABLED_COLOR;					
					}
					
					missionStarOrg.SetStarLevel(missionStateInfo.stars);
				}
				else
				{
				    missionStarOrg.SetStarLevel(0);
	     			simulateButton.interactable = false;
					simulateButtonLabel.color = MonocleGameConstants.UI_DISABLED_COLOR;					
				}
				
				// Battle is enabled only when enough valid units are owned; ticket availability is
				// applied later by the timed refresh.
				battleButton.interactable = hasMinRequiredUnits;
				
				if(!hasMinRequiredUnits)
				{
					battleButtonLabel.color = MonocleGameConstants.UI_DISABLED_COLOR;
				}				
            }

            // Rewards
            // Empty the list first
            for (int i = 0; i < rewardsPanelContentParent.transform.childCount; i++)
            {
                Destroy(rewardsPanelContentParent.transform.GetChild(i).gameObject);
            }

            // Counts reward slots filled with real items so the list can be padded to ten below.
            int numChildItems = 0;

            // First-time loot entries are collapsed into one min/max range per item name before
            // display.
            Dictionary<string, MinMaxAmounts> firstTimeAmounts = parentEventsView.lootService.GetMinAndMaxAmounts(parentEventsView.campaignsService.GetFirstTimeLootEntriesForMission(mish.id));
            foreach (KeyValuePair<string, MinMaxAmounts> entry in firstTimeAmounts)
            {
                string itemName = entry.Key;
                MinMaxAmounts minMax = entry.Value;

                // Entries named "None" stand for an empty loot roll and get no slot.
                if (itemName.Equals("None")) continue;

                SimulateRewardsItemOrg instance = Instantiate(simulateRewardsItemOrgPrefab, rewardsPanelContentParent) as SimulateRewardsItemOrg;
                RewardsItemOrgParams param = new RewardsItemOrgParams();
                param.assetsMgtService = parentEventsView.assetsMgtService;
				param.cardDefinitionService = parentEventsView.cardDefinitionService;
                param.itemName = itemName;
                // A fixed amount shows one formatted number; a range such as min 5 and max 10
                // shows the two formatted values joined by a dash.
                string itemQuantity = MonocleGameConstants.FormatLargeNumberWithUnits(minMax.minAmount);

                if (minMax.minAmount != minMax.maxAmount)
                {
                    itemQuantity = MonocleGameConstants.FormatLargeNumberWithUnits(minMax.minAmount) + "-" + MonocleGameConstants.FormatLargeNumberWithUnits(minMax.maxAmount);
                }
                param.itemQuantityString = itemQuantity;
                param.playerService = parentEventsView.playerService;
                // Tapping a reward opens the inventory item details popup for that item name.
                param.buttonCallback = OnItemSelected;
                param.showFindPanel = false;
                instance.Populate(param);
                instance.gameObject.SetActive(true);

                numChildItems++;
            }

            // Regular reward loot is listed after the first-time loot in the same container, using
            // identical formatting.
            Dictionary<string, MinMaxAmounts> rewardsAmounts = parentEventsView.lootService.GetMinAndMaxAmounts(parentEventsView.campaignsService.GetRewardLootEntriesForMission(mish.id));
            foreach (KeyValuePair<string, MinMaxAmounts> entry in rewardsAmounts)
            {
                string itemName = entry.Key;
                MinMaxAmounts minMax = entry.Value;

                if (itemName.Equals("None")) continue;

                SimulateRewardsItemOrg instance = Instantiate(simulateRewardsItemOrgPrefab, rewardsPanelContentParent) as SimulateRewardsItemOrg;
                RewardsItemOrgParams param = new RewardsItemOrgParams();
                param.assetsMgtService = parentEventsView.assetsMgtService;
				param.cardDefinitionService = parentEventsView.cardDefinitionService;
                param.itemName = itemName;
                string itemQuantity = MonocleGameConstants.FormatLargeNumberWithUnits(minMax.minAmount);

                if (minMax.minAmount != minMax.maxAmount)
                {
                    itemQuantity = MonocleGameConstants.FormatLargeNumberWithUnits(minMax.minAmount) + "-" + MonocleGameConstants.FormatLargeNumberWithUnits(minMax.maxAmount);
                }
                param.itemQuantityString = itemQuantity;
                param.playerService = parentEventsView.playerService;
                param.buttonCallback = OnItemSelected;
                param.showFindPanel = false;
                instance.Populate(param);
                instance.gameObject.SetActive(true);

                numChildItems++;
            }

            // Pads the reward strip to ten slots with empty items; for example 3 real rewards adds
            // 7 blanks, while 10 or more adds none.
            if (numChildItems < 10)
            {
                int loopNum = 10 - numChildItems;
                for (int i = 0; i < loopNum; i++)
                {
                    SimulateRewardsItemOrg instance = Instantiate(simulateRewardsItemOrgPrefab, rewardsPanelContentParent) as SimulateRewardsItemOrg;
                    RewardsItemOrgParams param = new RewardsItemOrgParams();
                    param.assetsMgtService = parentEventsView.assetsMgtService;
					param.cardDefinitionService = parentEventsView.cardDefinitionService;
                    // An empty slot has no item name, zero quantity and no callback, so it cannot
                    // open a details popup.
                    param.itemName = null;
                    param.itemQuantity = 0;
                    param.playerService = parentEventsView.playerService;
                    param.buttonCallback = null;
                    param.showFindPanel = false;
                    instance.Populate(param);
                    instance.gameObject.SetActive(true);
                }
            }

            // Required units
            // Empty the list first
            for (int i = 0; i < requiredUnitsPanelContentParent.transform.childCount; i++)
            {
                // Same deferred-destroy clearing as for the rewards list.
                Destroy(requiredUnitsPanelContentParent.transform.GetChild(i).gameObject);
            }

            // Iterate over all of the units that are required to pass the mission.
            numChildItems = 0;

            // Definition IDs of owned cards already shown, so the unowned pass below can skip
            // them.
            List<string> ownedCards = new List<string>();

            // Get the list of cards that the player owns.
            var playerCardStates = parentEventsView.playerService.GetCardList();

            // Iterate through the player card collection that has a validity tag, has a level >= mission minimum and has an evo level >= mission minimum
            foreach (CardStateInfo cardStateInfo in playerCardStates)
            {
                // A card qualifies when it has any of the mission's required tags, its level
                // derived from XP reaches the mission minimum, and its evolution level reaches the
                // mission minimum; all three must hold.
                bool hasValidTag = cardStateInfo.cardDefinitionInfo.DoesCardHaveAnyTags(mish.requiredTags);
                bool isMinLevel = parentEventsView.cardRulesService.GetLevelForXP(cardStateInfo.xp) >= mish.minLevel;
                bool isMinEvo = cardStateInfo.evoLevel >= mish.minEvo;

                if (hasValidTag && isMinLevel && isMinEvo)
                {
                    ownedCards.Add(cardStateInfo.cardDefinitionID);

                    // Owned qualifying cards get a thumbnail with a level badge and equipment
                    // tier.
                    CreateCharacterThumbnail(cardStateInfo);

                    numChildItems++;
                }
            }

            // Get remaining cards that qualify for this mission but that the player does not own.		
            List<string> availableRequiredCards = new List<string>();

            // All card definitions carrying at least one required tag (OR filtering); hidden
            // definitions are dropped in the loop below.
            IEnumerable<CardDefinitionInfo> qualifyingCards = parentEventsView.cardDefinitionService.GetCardDefinitions(mish.requiredTags, MonocleGameConstants.FILTERING_OPTIONS.OR);

            foreach (CardDefinitionInfo cardDefinitionInfo in qualifyingCards)
            {
                if (!cardDefinitionInfo.isHidden)
                {
                    availableRequiredCards.Add(cardDefinitionInfo.cardDefinitionID);
                }
            }

            // Set difference from LINQ: yields each unowned qualifying ID once, in its first-seen
            // order, and runs lazily when the loop below enumerates it.
            IEnumerable<string> remainingCards = availableRequiredCards.Except(ownedCards);

            // Finally - create remaining cards that the player doesn't own.

            foreach (string cardID in remainingCards)
            {
                Sprite characterSprite = parentEventsView.assetsMgtService.GetIcon(cardID);

                // Cards with no icon get no thumbnail at all rather than an empty one.
                if (characterSprite != null)
                {
                    CharacterThumbnailOrg instance = Instantiate(characterThumbnailOrgPrefab, requiredUnitsPanelContentParent) as CharacterThumbnailOrg;
                    instance.transform.localScale = Vector3.one;

                    // Unowned cards are shown read-only with no level badge, which visually
                    // separates them from the owned ones added earlier.
                    instance.badge.SetActive(false);

                    instance.thumbImg.sprite = characterSprite;

                    instance.isReadOnly = true;

                    // cardID is the foreach variable, so each lambda captures its own card ID.
                    instance.button.onClick.AddListener(() => {
                        OnCardThumbnailDetails(cardID);
                    });
                }
            }
            missionNameLabel.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(mish));
            simulateButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Simulate");

            // The count passed to the label here uses true as the second argument; OnBattleButton
            // passes false when deciding whether to proceed.
            int ticketsLeft = parentEventsView.playerService.GetAttemptTicketsForMission(mish.id, true);
            battleButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Battle") + " (" + ticketsLeft + ")";
        }

        /// <summary>
        /// Throttles UpdateButtonText to about once per second instead of every frame.
        /// </summary>
        public void Update()
        {
            // Update our panel with a timed value, if needed
            updateTimer -= Time.deltaTime;
            if (updateTimer <= 0f)
            {
                // Resets to a full second rather than adding to the leftover, so a long frame does
                // not trigger extra refreshes.
                updateTimer = 1f;
                UpdateButtonText();
            }
        }

        // Update our panel with a timed value, if needed		
        protected void UpdateButtonText()
        {
            // Show timer for when replenished
            CampaignDefinitionInfo campaignDef = parentEventsView.campaignsService.GetCampaignForMission(myMissionDefinitionInfo.id);

            string ticketName = "";

            // Campaigns with shared tickets draw from one inventory item named after the campaign;
            // otherwise each mission has its own item.
            if (campaignDef.attemptTicketsAreShared)
            {
                ticketName = MonocleGameConstants.GetMissionAttemptName(campaignDef.id);
            }
            else
            {
                ticketName = MonocleGameConstants.GetMissionAttemptName(myMissionDefinitionInfo.id);
            }

            InventoryStateInfo currentTicketStateInfo = parentEventsView.playerService.GetInventoryStateInfo(ticketName);
            FreeTicket attemptTicket = parentEventsView.campaignsService.GetMissionAttemptLimitTicket(myMissionDefinitionInfo.id);

            int regenCountDown = 0;
            int currentAmount = parentEventsView.playerService.GetAmount(ticketName);
            int ticketsLeft = parentEventsView.playerService.GetAttemptTicketsForMission(myMissionDefinitionInfo.id, true);

            // This branch covers an inventory amount of zero or less while the player service
            // still reports tickets left, which is the case waiting on regeneration.
            if (currentAmount <= 0 && ticketsLeft > 0)
            {
                if (currentTicketStateInfo != null)
                {
                    // Without a recorded recharge time no countdown can be computed and the
                    // buttons keep their current state for this tick.
                    if (currentTicketStateInfo.lastRechargeTime != null)
                    {
                        TimeSpan span = parentEventsView.timeService.s.time - currentTicketStateInfo.lastRechargeTime.Value;
                        // Countdown is the regeneration interval minus the seconds since the last
                        // recharge; for example a 600 second interval with 125 seconds elapsed
                        // gives 475. A ticket with no interval gives 0, which falls to the normal
                        // path.
                        regenCountDown = attemptTicket.regenIntervalSeconds.HasValue ? attemptTicket.regenIntervalSeconds.Value - (int)span.TotalSeconds : 0;

                        if (regenCountDown > 0)
                        {
                            // Minutes and seconds come from integer division and remainder, so 475
                            // becomes "7m 55s"; both buttons stay disabled until it reaches zero.
                            battleButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.BattleIn") + " " + (int)(regenCountDown / 60) + "m " + regenCountDown % 60 + "s";
                            battleButton.interactable = false;
                            simulateButton.interactable = false;
                            battleButtonLabel.color = MonocleGameConstants.UI_DISABLED_COLOR;
                            simulateButtonLabel.color = MonocleGameConstants.UI_DISABLED_COLOR;
                        }
                        else
                        {
                            UpdateTimedButtonText(ticketsLeft, attemptTicket, myMissionDefinitionInfo.id);
                        }
                    }
                }
            }
            else
            {
                UpdateTimedButtonText(ticketsLeft, attemptTicket, myMissionDefinitionInfo.id);
            }

            // Override disabled color
            if (!battleButton.interactable)
            {
                battleButtonLabel.color = MonocleGameConstants.UI_DISABLED_COLOR;
            }
            else
            {
                battleButtonLabel.color = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
            }

            // Override disabled color
            if (!simulateButton.interactable)
            {
                simulateButtonLabel.color = MonocleGameConstants.UI_DISABLED_COLOR;
            }
            else
            {
                simulateButtonLabel.color = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
            }
        }

        /// <summary>
        /// Sets the buttons when no regeneration countdown is showing. With tickets left, Battle
        /// follows units and availability. With none left, a purchase option keeps Battle enabled
        /// so the press opens the purchase popup; with no purchase option, a ticket that never
        /// resets or regenerates marks the mission completed, otherwise a countdown to the next
        /// reset is shown.
        /// </summary>
        private void UpdateTimedButtonText(int ticketsLeft, FreeTicket attemptTicket, string missionId)
        {
            if (ticketsLeft > 0)
			{			
                battleButton.interactable = hasMinRequiredUnits && missionAvailable;

                // A ticket with neither a reset hour nor a regeneration interval hides Simulate
                // entirely instead of only disabling it.
                if (string.IsNullOrEmpty(attemptTicket.resetHour) && !attemptTicket.regenIntervalSeconds.HasValue)
                {
                    simulateButton.gameObject.SetActive(false);
                }
                else
                {
                    simulateButton.interactable = missionSimmable;
                }
                battleButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemFind.Battle") + " (" + ticketsLeft + ")";
			}
			else
			{
                int attemptTicketAmountPurchasedToday = parentEventsView.playerService.GetAttemptTicketAmountPurchasedToday(missionId);
                // The cost offered depends on how many ticket resets were already bought today for
                // this mission.
                ReadOnlyCollection<CostOptionInfo> ticketCost = attemptTicket.GetResetCost(attemptTicketAmountPurchasedToday);

                // is there a cost option?
                if (ticketCost != null && ticketCost.Count > 0)
                {
                    battleButton.interactable = hasMinRequiredUnits && missionAvailable;
                    // Battle stays interactable here so that OnBattleButton, seeing no tickets,
                    // routes the player to ShowNeedMoreAttemptTickets.
                    battleButtonLabel.text = "BUY MORE";
                }
                else
                {
                    if (string.IsNullOrEmpty(attemptTicket.resetHour) && !attemptTicket.regenIntervalSeconds.HasValue)
                    {
                        battleButton.interactable = false;
                        simulateButton.gameObject.SetActive(false);
                        battleButton.gameObject.SetActive(false);
                        // The squad-size label is reused to show the completed text once both
                        // buttons are hidden.
                        minSquadSize.text = LocalizationManager.GetInstance().GetString("kLang_Events.Completed");
                    }
                    else
                    {

                        battleButton.interactable = false;
                        simulateButton.interactable = false;

                        List<string> formatObj = new List<string>();
                        var timeLeft = parentEventsView.timeService.GetTimeLeftTillNextReset(attemptTicket.resetHour);
                        // The D format on integer hours and minutes gives unpadded values, so 3
                        // hours 7 minutes left reads "3 h 7 m".
                        string formattedTimeLeft = string.Format("{0:D} h {1:D} m", timeLeft.Hours, timeLeft.Minutes);

                        formatObj.Add(formattedTimeLeft);
                        battleButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Campaign.ReadyIn", formatObj);
                    }
                }
            }
        }

		/// <summary>
		/// Adds one owned card to the required-units list. It needs a card icon; without one
		/// nothing is created. The level badge and, when the prefab has the slot, the
		/// equipment-tier icon are filled from the card's state.
		/// </summary>
		protected void CreateCharacterThumbnail(CardStateInfo cardStateInfo)
		{
            Sprite characterSprite = parentEventsView.assetsMgtService.GetIcon(cardStateInfo.cardDefinitionInfo.cardDefinitionID);

            if (characterSprite != null)
			{
                CharacterThumbnailOrg instance = Instantiate(characterThumbnailOrgPrefab, requiredUnitsPanelContentParent) as CharacterThumbnailOrg;
                instance.transform.localScale = Vector3.one;

                instance.badge.SetActive(true);
				instance.badgeTxt.text = cardStateInfo.level.ToString();
				
				instance.thumbImg.sprite = characterSprite;

                // set up the equipment tier thumbnails
				if (instance.characterEquipmentTierImage != null)
				{
					instance.characterEquipmentTierImage.gameObject.SetActive(true);
					
					string imageName = parentEventsView.equipmentRulesService.GetIconForEquipmentLevel(cardStateInfo.equipmentLevel);				
					if (!string.IsNullOrEmpty(imageName))
					{
						Sprite eSprite = parentEventsView.assetsMgtService.GetIcon(imageName);
						if (eSprite != null)
						{
							instance.characterEquipmentTierImage.sprite = eSprite;
						}
					}
				}   
                
                // The lambda captures this call's cardStateInfo, so each thumbnail opens its own
                // card.
                instance.button.onClick.AddListener(() => {
                    OnCardThumbnailDetails(cardStateInfo.cardDefinitionID);
                });
			}
		}

        /// <summary>
        /// Card thumbnails hold card definition IDs, which are turned into the inventory item name
        /// the details popup expects.
        /// </summary>
        public void OnCardThumbnailDetails(string itemID)
        {
            // load the detail screen
            ShowInventoryItemDetailsParams param = new ShowInventoryItemDetailsParams();
            param.itemId = MonocleGameConstants.GetCardItemName(itemID);
            parentEventsView.showInventoryItemDetailsPopupViewSignal.Dispatch(param);
        }

        /// <summary>
        /// Reward slots already hold inventory item names, so they are dispatched unchanged.
        /// </summary>
        public void OnItemSelected(string itemName)
        {
            ShowInventoryItemDetailsParams param = new ShowInventoryItemDetailsParams();
            param.itemId = itemName;
            parentEventsView.showInventoryItemDetailsPopupViewSignal.Dispatch(param);
        }

        /// <summary>
        /// Details tab: shows the details panel for an available mission and the locked panel
        /// otherwise, hiding the other two panels.
        /// </summary>
        public void ShowDetails()
        {
            missionRewardsPanel.SetActive(false);
            missionRequiredUnitsPanel.SetActive(false);
            missionDetailsPanel.SetActive(missionAvailable);
            missionLockedPanel.SetActive(!missionAvailable);
        }

        /// <summary>
        /// Rewards tab: exactly one panel is active after the call.
        /// </summary>
        public void ShowRewards()
        {
            missionRewardsPanel.SetActive(true);
            missionRequiredUnitsPanel.SetActive(false);
            missionDetailsPanel.SetActive(false);
            missionLockedPanel.SetActive(false);
        }

        public void ShowRequiredUnits()
        {
            missionRewardsPanel.SetActive(false);
            missionRequiredUnitsPanel.SetActive(true);
            missionDetailsPanel.SetActive(false);
            missionLockedPanel.SetActive(false);
        }

        /// <summary>
        /// Opens the simulate popup for the stored mission; nothing happens if no mission has been
        /// populated.
        /// </summary>
        public void OnSimulateButton()
        {
            Debug.Log("EventMissionItemOrg:OnSimulateButton");

            if (myMissionDefinitionInfo != null)
            {
				SimulateMissionPopupViewParams param = new SimulateMissionPopupViewParams();
				param.missionDefinitionInfo = myMissionDefinitionInfo;
                parentEventsView.showSimulateMissionPopupViewSignal.Dispatch(param);
            }
        }

        /// <summary>
        /// With no tickets left for the battle press, the purchase popup opens instead; otherwise
        /// squad selection opens, and OnCharactersSelected receives the chosen squad to start the
        /// mission.
        /// </summary>
        public void OnBattleButton()
        {
            int ticketsLeft = parentEventsView.playerService.GetAttemptTicketsForMission(myMissionDefinitionInfo.id, false);
            if (ticketsLeft <= 0)
            {
                ShowNeedMoreAttemptTickets(myMissionDefinitionInfo.id);
            }
            else
            {
                Debug.Log("EventMissionItemOrg:OnBattleButton");

                if (myMissionDefinitionInfo != null)
                {
                    CampaignDefinitionInfo campaignDef = parentEventsView.campaignsService.GetCampaignForMission(myMissionDefinitionInfo.id);
                    SquadSelectionViewParams param = new SquadSelectionViewParams();
                    param.missionDefinitionInfo = myMissionDefinitionInfo;
                    // Whether borrowing cards is allowed comes from the mission's campaign.
                    param.canBorrowCards = campaignDef.canBorrowCards;
                    param.selectionCompleteCallback = OnCharactersSelected;
                    parentEventsView.showSquadSelectionViewSignal.Dispatch(param);
                }
            }
        }



        /// <summary>
        /// Builds a two-choice popup offering to buy more attempts: a missing ticket definition or
        /// an empty reset cost list throws. Only the first cost option for today's purchase count
        /// is shown and used for the owned-currency line.
        /// </summary>
        public void ShowNeedMoreAttemptTickets(string missionId)
        {
            FreeTicket attemptTicket = parentEventsView.campaignsService.GetMissionAttemptLimitTicket(myMissionDefinitionInfo.id);
            if (attemptTicket == null)
            {
                throw new Exception("Hard campaign - expected a valid attemptTicket info");
            }

            if (attemptTicket.resetCost == null || attemptTicket.resetCost.Count < 1)
            {
                throw new Exception("Invalid attemptTicket info");
            }

            int attemptTicketAmountPurchasedToday = parentEventsView.playerService.GetAttemptTicketAmountPurchasedToday(missionId);
            ReadOnlyCollection<CostOptionInfo> ticketCost = attemptTicket.GetResetCost(attemptTicketAmountPurchasedToday);

            Panel2ChoiceInfo popupInfo = new Panel2ChoiceInfo();

            // N0 formats with group separators and no decimals, so 1500 reads as "1,500" under a
            // culture that uses commas.
            popupInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Purchase") + " " + ticketCost[0].quantity.ToString("N0") + " " + ticketCost[0].currency;
            popupInfo.option2ButtonText += ("\n" + LocalizationManager.GetInstance().GetString("kLang_InventoryItemDetails.YouOwn") + MonocleGameConstants.FormatLargeNumber(parentEventsView.playerService.GetAmount(ticketCost[0].currency)));
            popupInfo.option2ButtonCallback = () =>
            {
                // Choosing the purchase option dispatches a reset request for the mission ID
                // passed in.
                PurchaseSimsTickets(missionId);
            };

            List<string> formatObj = new List<string>();

            // The description shows the ticket's daily maximum as its one format argument.
            formatObj.Add(attemptTicket.maxDaily.ToString());
            popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Campaign.RunOutOfSims", formatObj);

            // The list is reused for the title's format argument, so it is cleared first to keep
            // the daily count out of it.
            formatObj.Clear();
            var timeLeft = parentEventsView.timeService.GetTimeLeftTillNextReset(attemptTicket.resetHour);
            string formattedTimeLeft = string.Format("{0:D} h {1:D} m", timeLeft.Hours, timeLeft.Minutes);

            formatObj.Add(formattedTimeLeft);
            popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Campaign.ReadyIn", formatObj);

            parentEventsView.showPopup2ChoiceSignal.Dispatch(popupInfo);
        }

        /// <summary>
        /// Asks the parent view to reset the attempt tickets for the given mission by dispatching
        /// its reset signal.
        /// </summary>
        protected void PurchaseSimsTickets(string missionId)
        {
            ResetAttemptTicketsParams param = new ResetAttemptTicketsParams();
            param.missionId = missionId;
            parentEventsView.resetAttemptTicketsSignal.Dispatch(param);
        }

        /// <summary>
        /// Completion callback for squad selection: forwards the mission, chosen character IDs and
        /// any borrowed card to the start-mission signal.
        /// </summary>
        protected void OnCharactersSelected(MissionDefinitionInfo missionDefinitionInfo, List<string> selectedCharacters, BorrowCardInfo borrowed)
        {
            StartMissionParams param = new StartMissionParams();
            param.missionInfo = missionDefinitionInfo;
            param.charactersUsed = selectedCharacters;
            param.borrowed = borrowed;
            parentEventsView.startMissionSignal.Dispatch(param);
        }
    }
}
