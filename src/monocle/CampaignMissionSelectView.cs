/*
 * Drives the campaign mission selection screen: it tracks the current mission, its sector and its
 * campaign, fills the details panel and button states from player and campaign data, and tells the
 * 3D campaign view which mission to show. Show, OnModelSelected and SetCurrentMissionForDifficulty
 * each turn a mission ID into mission, sector and campaign info in that order, and the details are
 * then repopulated. A per-campaign dictionary remembers the last mission picked, so switching
 * between campaigns returns to it. The battle, simulate, navigation and thumbnail handlers mostly
 * dispatch signals that open other screens, popups or commands, and several of them are gated by
 * the mandatory FTUE flow phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{	
	public class CampaignMissionSelectView : View, IGameComponent<CampaignMissionSelectViewParams>, HideableGameComponent
	{
		[Inject] public ShowCampaign3DViewSignal<Campaign3DViewParams> showCampaign3DViewSignal {get;set;}
		[Inject] public MonocleAssetsManagementService assetsMgtService { get; set; }
		[Inject] public CardDefinitionService cardDefinitionService{ get; set; }
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public SetRulesService setRulesService {get;set;}
		[Inject] public EquipmentRulesService equipmentRulesService {get;set;}
		[Inject] public CardRulesService cardRulesService {get;set;}
		[Inject] public CampaignsService campaignsService { get; set; }
		[Inject] public SharedLootService lootService { get; set; }
		[Inject] public FtueManagerService ftueManagerService { get; set; }
		[Inject] public TimeService timeService { get; set; }
		[Inject] public GameRulesService gameRulesService{ get; set; }
		[Inject] public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal{ get; set; }
		[Inject] public StartMissionSignal<StartMissionParams> startMissionSignal {get;set;}
		[Inject] public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }
		[Inject] public HomeButtonTriggeredSignal homeButtonTriggered { get; set; }
		[Inject] public ShowSquadSelectionViewSignal<SquadSelectionViewParams> showSquadSelectionViewSignal { get; set; }
		[Inject] public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal {get;set;}
		[Inject] public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2ChoiceSignal {get;set;}
		[Inject] public ResetAttemptTicketsSignal<ResetAttemptTicketsParams> resetAttemptTicketsSignal {get;set;}
		[Inject] public ShowSimulateMissionPopupViewSignal<SimulateMissionPopupViewParams> showSimulateMissionPopupViewSignal {get;set;}

		[Inject] public SetCampaign3DViewSideSignal<Campaign3DViewParams> setCampaign3DViewSideSignal { get; set; }

		/// <summary>
		/// These three fields are set together from one mission ID, mission first, then its sector,
		/// then its campaign, and every reader assumes the three match.
		/// </summary>
		private MissionDefinitionInfo currentMissionInfo;
		private SectorDefinitionInfo currentSectorInfo;
		private CampaignDefinitionInfo currentCampaignInfo;
		/// <summary>
		/// Kept from Show and written back by SetCurrentMissionForDifficulty, so that method and
		/// the difficulty toggle need Show to have run first.
		/// </summary>
		private CampaignMissionSelectViewParams campaignMissionSelectViewParams;
		/// <summary>
		/// Keyed by campaign ID, with the mission ID last shown for that campaign as the value;
		/// filled by OnModelSelected and by the first pick made in SetCurrentMissionForDifficulty.
		/// </summary>
		private Dictionary<string, string> lastSelectedMissionPerCampaign = new Dictionary<string, string>();

		private MissionDetailsOrgParams _missionDetailsOrgParams;
		public MissionDetailsOrg missionDetailsOrg;
		public TMP_Text missionDetailsLabel;
		public TMP_Text battleButtonTitle;
		public TMP_Text battleButtonCost;
		public Button simulateButton;
		public TMP_Text simulateButtonTitle;

		protected override void Awake()
		{
			base.Awake();
		}

		void Update()
		{
		}

		public virtual void Init()
		{
		}

		public void Show(CampaignMissionSelectViewParams viewParams)
		{
			gameObject.SetActive(true);

			campaignMissionSelectViewParams = viewParams;
			// With no mission ID given, campaign c1 is used: its remembered mission, or else the
			// first one without stars, and the chosen IDs are also written back into the params.
			if (string.IsNullOrEmpty(campaignMissionSelectViewParams.missionID)) {
				// Show the first mission available
				SetCurrentMissionForDifficulty("c1");
			} else {
				// Each lookup needs the ID from the previous result, so the order is mission, then
				// sector, then campaign.
				currentMissionInfo = campaignsService.GetMissionInfo(campaignMissionSelectViewParams.missionID);
				currentSectorInfo = campaignsService.GetSectorInfo(currentMissionInfo.sectorID);
				currentCampaignInfo = campaignsService.GetCampaign(currentSectorInfo.campaignID);
			}

			PopulateMissionDetails();

			// The 3D view is shown only after the details are populated, and it gets the same
			// three IDs that are now current.
			Campaign3DViewParams campaign3DViewParams = new Campaign3DViewParams();
			campaign3DViewParams.missionID = currentMissionInfo.id;
			campaign3DViewParams.sectorID = currentSectorInfo.id;
			campaign3DViewParams.campaignID = currentCampaignInfo.id;
			campaign3DViewParams.shouldShow = true;
			showCampaign3DViewSignal.Dispatch(campaign3DViewParams);
		}

		public void Hide()
		{
			// Only shouldShow is set here; no IDs are needed to hide the 3D view.
			Campaign3DViewParams campaign3DViewParams = new Campaign3DViewParams();
			campaign3DViewParams.shouldShow = false;
			showCampaign3DViewSignal.Dispatch(campaign3DViewParams);

			gameObject.SetActive(false);
		}

		public bool OnNavBackButtonTriggered()
		{
			Hide();
			return true;
		}

		/// <summary>
		/// Reached through the mediator when a mission model is selected; it makes that mission
		/// current, passes the IDs back through setCampaign3DViewSideSignal, records it as the
		/// campaign's last mission and refreshes the details.
		/// </summary>
		public void OnModelSelected(string missionId)
		{
			currentMissionInfo = campaignsService.GetMissionInfo(missionId);
			currentSectorInfo = campaignsService.GetSectorInfo(currentMissionInfo.sectorID);
			currentCampaignInfo = campaignsService.GetCampaign(currentSectorInfo.campaignID);

			setCampaign3DViewSideSignal.Dispatch(new Campaign3DViewParams () { 
				missionID = currentMissionInfo.id, 
				sectorID = currentSectorInfo.id, 
				campaignID = currentCampaignInfo.id 
			});

			// The entry is overwritten or added, so later difficulty toggles come back to this
			// mission instead of searching for the first unstarred one again.
			if (lastSelectedMissionPerCampaign.ContainsKey(currentSectorInfo.campaignID)) {
				lastSelectedMissionPerCampaign[currentSectorInfo.campaignID] = missionId;
			} else {
				lastSelectedMissionPerCampaign.Add(currentSectorInfo.campaignID, missionId);
			}


			PopulateMissionDetails();
		}

		/// <summary>
		/// One params object is created lazily and reused, and every call refreshes all of its
		/// fields, including currentMissionInfo, so the details org is populated with the current
		/// mission.
		/// </summary>
		public MissionDetailsOrgParams GetMissionDetailsOrgParams()
		{
			if (_missionDetailsOrgParams == null) {
				_missionDetailsOrgParams = new MissionDetailsOrgParams();
			}
			_missionDetailsOrgParams.assetsMgtService = assetsMgtService;
			_missionDetailsOrgParams.playerService = playerService;
			_missionDetailsOrgParams.cardDefinitionService = cardDefinitionService;
			// Thumbnail taps inside the details org come back to this view through these two
			// callbacks.
			_missionDetailsOrgParams.onCardThumbnailDetailsCallback = this.OnCardThumbnailDetails;
			_missionDetailsOrgParams.onItemThumbnailDetailsCallback = this.OnItemThumbnailDetails;
			_missionDetailsOrgParams.equipmentRulesService = equipmentRulesService;
			_missionDetailsOrgParams.cardRulesService = cardRulesService;
			_missionDetailsOrgParams.setRulesService = setRulesService;
			_missionDetailsOrgParams.assetsMgtService = assetsMgtService;
			_missionDetailsOrgParams.campaignService = campaignsService;
			_missionDetailsOrgParams.lootService = lootService;
			_missionDetailsOrgParams.currentMissionInfo = currentMissionInfo;
			
			return _missionDetailsOrgParams;
		}

		public void OnCardThumbnailDetails(CardStateInfo csi)
		{
			// The click sound plays even when the mandatory FTUE flow then blocks the details
			// popup.
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			ShowInventoryItemDetailsParams showInventoryItemDetailsParams = new ShowInventoryItemDetailsParams();
			showInventoryItemDetailsParams.cardStateInfo = csi;
			showInventoryItemDetailsPopupViewSignal.Dispatch(showInventoryItemDetailsParams);
		}

		public void OnItemThumbnailDetails(string itemID)
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			ShowInventoryItemDetailsParams showInventoryItemDetailsParams = new ShowInventoryItemDetailsParams();
			showInventoryItemDetailsParams.itemId = itemID;
			showInventoryItemDetailsPopupViewSignal.Dispatch(showInventoryItemDetailsParams);
		}
			
		public void PopulateMissionDetails()
		{
			// The label holds the localized mission name, then a newline and the localized
			// description.
			missionDetailsLabel.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(currentMissionInfo));
			missionDetailsLabel.text += "\n" + LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMissionDesc(currentMissionInfo));
			missionDetailsOrg.Populate(GetMissionDetailsOrgParams());

			// Energy cost is looked up per sector, so every mission in one sector shows the same
			// cost; the cost label is optional and is skipped when it is not assigned.
			int costPerAttempt = campaignsService.GetEnergyCostForSector(currentMissionInfo.sectorID);
			if (battleButtonCost != null) {
				battleButtonCost.text = costPerAttempt.ToString();
			}

			// The simulate button is non-interactive, with a grey title, whenever the player
			// cannot simulate this mission.
			if (playerService.CanSimulateMission(currentMissionInfo.id)) {
				simulateButton.interactable = true;
				simulateButtonTitle.color = Color.white;
			} else {
				simulateButton.interactable = false;
				simulateButtonTitle.color = Color.grey;
			}


				// A limited-attempt mission with no tickets left shows a countdown to the
				// campaign's next ticket reset on the simulate title instead of the plain Simulate
				// text.
				if (playerService.IsLimitedAttemptMission(currentMissionInfo.id) && playerService.GetAttemptTicketsForMission(currentMissionInfo.id, false) <= 0) {
					TimeSpan ts = timeService.GetTimeLeftTillNextReset(currentCampaignInfo.attemptTicket.resetHour);
					string displayStr = timeService.s.TimeSpanAsDisplayString(ts, true);

					simulateButtonTitle.text = LocalizationManager.GetInstance().GetString("kLang_Campaign.ReadyIn", new List<string>  {
						displayStr.ToString()
					});
				} else {
					simulateButtonTitle.text = LocalizationManager.GetInstance().GetString("kLang_Button.Simulate");
				}
		}

		public void OnPlayerModelUpdated()
		{
		}

		public void OnNavBackButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			} 
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			navBackButtonTriggered.Dispatch(true);
		}

		public void OnNavHomeButton()
		{
			// During the mandatory FTUE flow only the highlighted home button may go on; any other
			// highlight returns without a sound.
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				FtueSequenceStepHighlight.HighlightElements highlight = ftueManagerService.GetHighlightedElement();
				if (highlight != FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton) {
					// This button is on shaders layers so the non-highlighted items can't be disabled.  We're doing it this way.
					return;
				}
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			homeButtonTriggered.Dispatch();
		}

		public void OnToggleDifficultyButton()
		{
			// Switches between campaign IDs c1 and c2; any campaign other than c1 switches to c1.
			if (currentCampaignInfo.id.Equals("c1")) {
				SetCurrentMissionForDifficulty("c2");
			} else {
				SetCurrentMissionForDifficulty("c1");
			}
			// The details are refreshed before the 3D view is pointed at the new mission.
			PopulateMissionDetails();

			setCampaign3DViewSideSignal.Dispatch(new Campaign3DViewParams () { 
				missionID = currentMissionInfo.id, 
				sectorID = currentSectorInfo.id, 
				campaignID = currentCampaignInfo.id 
			});
		}

		/// <summary>
		/// Chooses the mission to show for a campaign ID, makes it current and records it in the
		/// view params.
		/// </summary>
		private void SetCurrentMissionForDifficulty(string campaignID)
		{
			string missionID = string.Empty;
			// A remembered mission wins; the search below runs only the first time a campaign is
			// chosen, and its result is cached.
			if (lastSelectedMissionPerCampaign.ContainsKey(campaignID)) {
				missionID = lastSelectedMissionPerCampaign[campaignID];
			} else {
				IEnumerable<MissionDefinitionInfo> missions = campaignsService.GetAllMissions(campaignID);
				// Walks the missions in the order GetAllMissions yields them and stops at the
				// first one with no player state or zero stars; if every mission has stars, the
				// loop ends on the last one. Example: m1 with 3 stars, m2 never played and m3 give
				// m2.
				foreach (var item in missions) {
					missionID = item.id;
					MissionStateInfo missionState = playerService.GetMission(missionID);
					if (missionState == null || missionState.stars == 0) {
						break;
					}
				}
				// Add cannot collide here, because ContainsKey was false above.
				lastSelectedMissionPerCampaign.Add(campaignID, missionID);
			}

			currentMissionInfo = campaignsService.GetMissionInfo(missionID);
			currentSectorInfo = campaignsService.GetSectorInfo(currentMissionInfo.sectorID);
			currentCampaignInfo = campaignsService.GetCampaign(currentSectorInfo.campaignID);

			campaignMissionSelectViewParams.missionID = missionID;
			campaignMissionSelectViewParams.sectorID = currentMissionInfo.sectorID;
			campaignMissionSelectViewParams.campaignID = currentSectorInfo.campaignID;
		}
			
		public void OnBattleButton()
		{
			// During the mandatory FTUE flow only the highlighted start mission button gets
			// through, and the FTUE manager is told it was triggered before the squad popup opens.
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				FtueSequenceStepHighlight.HighlightElements highlight = ftueManagerService.GetHighlightedElement();
				if (highlight != FtueSequenceStepHighlight.HighlightElements.CampaignView_StartMissionButton) {
					// This button is on shaders layers so the non-highlighted items can't be disabled.  We're doing it this way.
					return;
				} else {
					ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.CampaignView_StartMissionButton);
				}
			}
			ShowPartySelectionPopup();
		}

		/// <summary>
		/// There are three outcomes: when the mission cannot be started, the energy store opens;
		/// when it is a limited-attempt mission that can't start, an error sound plays and the
		/// ticket purchase popup opens; otherwise squad selection opens.
		/// </summary>
		public void ShowPartySelectionPopup()
		{

			if (playerService.CanStartMission(currentMissionInfo.id)) {
				if (playerService.IsLimitedAttemptMission(currentMissionInfo.id) && !playerService.CanStartLimitedAttemptMission(currentMissionInfo.id)) {
					AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
					ShowNeedMoreAttemptTickets(currentMissionInfo.id);
				} else {
					SquadSelectionViewParams squadSelectionViewParams = new SquadSelectionViewParams();
					squadSelectionViewParams.missionDefinitionInfo = campaignsService.GetMissionInfo(currentMissionInfo.id);
					squadSelectionViewParams.setName = squadSelectionViewParams.missionDefinitionInfo.missionSetPiece;
					// When squad selection completes, it calls OnCharactersSelected, which hides
					// this view and starts the mission.
					squadSelectionViewParams.selectionCompleteCallback = OnCharactersSelected;
					squadSelectionViewParams.canBorrowCards = currentCampaignInfo.canBorrowCards;
					showSquadSelectionViewSignal.Dispatch(squadSelectionViewParams);

					AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
				}

			} else {
				ShowStore();
			}
		}

		public void ShowStore()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			QuickPurchasePopupViewParams quickPurchasePopupViewParams = new QuickPurchasePopupViewParams();
			// Opens quick purchase for the energy refresh product that the game rules name.
			quickPurchasePopupViewParams.productID = gameRulesService.GetEnergyRefreshStoreProductID();
			showQuickPurchasePopupViewSignal.Dispatch(quickPurchasePopupViewParams);
		}

		/// <summary>
		/// Builds a two-choice popup offering more attempt tickets; option 2 buys them, at the
		/// price the campaign's reset cost gives for the number of purchases already made today.
		/// </summary>
		public void ShowNeedMoreAttemptTickets(string missionId)
		{
			CampaignDefinitionInfo campaignInfo = campaignsService.GetCampaignForMission(missionId);
			// Throws instead of building a popup when the campaign has no ticket config or an
			// empty reset cost list.
			if (campaignInfo.attemptTicket == null) {
				throw new Exception("Hard campaign - expected a valid attemptTicket info");
			}
			if (campaignInfo.attemptTicket.resetCost == null || campaignInfo.attemptTicket.resetCost.Count < 1) {
				throw new Exception("Invalid attemptTicket info");
			}

			int amountPurchased = playerService.GetAttemptTicketAmountPurchasedToday(missionId);
			// GetResetCost takes today's purchase count, so the price is looked up again after
			// each purchase; only the first cost option is shown and charged in the button text.
			System.Collections.ObjectModel.ReadOnlyCollection<CostOptionInfo> resetCost = campaignInfo.attemptTicket.GetResetCost(amountPurchased);

            Panel2ChoiceInfo panel2ChoiceInfo = new Panel2ChoiceInfo();
            // The button text is the localized Purchase, the quantity formatted by N0 (group
            // separators, no decimals), the currency, then a newline and the player's owned amount
            // of that currency.
            panel2ChoiceInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Purchase") + " " + resetCost[0].quantity.ToString("N0") + " " + resetCost[0].currency + "\n" + LocalizationManager.GetInstance().GetString("kLang_InventoryItemDetails.YouOwn") + MonocleGameConstants.FormatLargeNumber(playerService.GetAmount(resetCost[0].currency));
			panel2ChoiceInfo.option2ButtonCallback = () => {
					PurchaseSimsTickets(missionId);
			};

            // The same list is reused: it first carries maxDaily for the description, then it is
            // cleared and carries the countdown for the title.
            List<string> strings = new List<string>();
			strings.Add(campaignInfo.attemptTicket.maxDaily.ToString());
            panel2ChoiceInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Campaign.RunOutOfSims", strings);
			strings.Clear();

			TimeSpan ts = timeService.GetTimeLeftTillNextReset(campaignInfo.attemptTicket.resetHour);
			// Formats the hours and minutes parts of the time left until reset; for example, a
			// span of 3:05 gives "3 h 5 m".
			string displayStr = string.Format("{0:D} h {1:D} m", ts.Hours, ts.Minutes);

			strings.Add(displayStr.ToString());

            panel2ChoiceInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Campaign.ReadyIn", strings);
            showPopup2ChoiceSignal.Dispatch(panel2ChoiceInfo);
		}
			
		/// <summary>
		/// Dispatches ResetAttemptTicketsSignal, which the context binds to
		/// ResetAttemptTicketsCommand; no callback is set on the params.
		/// </summary>
		protected void PurchaseSimsTickets(string missionId)
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			ResetAttemptTicketsParams p = new ResetAttemptTicketsParams();
			p.missionId = missionId;
			resetAttemptTicketsSignal.Dispatch(p);
		}

		protected void OnCharactersSelected(MissionDefinitionInfo missionDefinitionInfo, List<string> selectedCharacters, BorrowCardInfo borrowed)
		{
			StartMission(missionDefinitionInfo, selectedCharacters, borrowed);
		}

		/// <summary>
		/// Hides this view, which also hides the 3D view, then dispatches StartMissionSignal, which
		/// the context binds to StartMissionCommand.
		/// </summary>
		public void StartMission(MissionDefinitionInfo missionDefinitionInfo, List<string> selectedCharacters, BorrowCardInfo borrowed)
		{
			Hide();

			StartMissionParams startMissionParams = new StartMissionParams();
			startMissionParams.missionInfo = missionDefinitionInfo;
			startMissionParams.charactersUsed = selectedCharacters;
			startMissionParams.borrowed = borrowed;
			startMissionSignal.Dispatch(startMissionParams);
		}

		public void OnSimulateButton()
		{			
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			// The popup gets the current mission; the FTUE check above stops it during the
			// mandatory flow.
			SimulateMissionPopupViewParams p = new SimulateMissionPopupViewParams();
			p.missionDefinitionInfo = currentMissionInfo;
			showSimulateMissionPopupViewSignal.Dispatch(p);
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
		}
	}
	}
