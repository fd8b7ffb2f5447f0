/*
 * Drives one mission node on the campaign map and the actions started from it. Populate takes a
 * parameter object of ids, flags, services and signals; it fills the label, icons, stars and
 * availability, and on the first call subscribes OnTimer to the time service tick. Pressing the
 * node reports it through onButtonPressed. The party selection path checks the start conditions
 * and attempt tickets, then opens squad selection, the energy quick purchase popup, or a
 * two-choice popup to buy an attempt. Squad selection calls back OnCharactersSelected, which
 * dispatches the start mission signal.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class MissionItemOrgParameters: IViewOrganizerParameter
    {
        public string missionId;
        public int energyCost;
        public bool isAvailable;
        public int attemptsRemaining = -1;
        public int attemptsMax = -1;
        public CampaignsService campaignsService;
        public PlayerService playerService;
        public PlayerRulesService playerRulesService;
        public TimeService timeService;
        public MonocleAssetsManagementService assetsManagementService;
        public SetRulesService setRulesService;
        public GameRulesService gameRulesService;
        public StartMissionSignal<StartMissionParams> startMissionSignal;
        public ShowSquadSelectionViewSignal<SquadSelectionViewParams> showSquadSelectionViewSignal;
        public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal;
        public ShowStorePanel<StoreViewParams> showStoreSignal;
        public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2ChoiceSignal;
        public ResetAttemptTicketsSignal<ResetAttemptTicketsParams> resetAttemptTicketsSignal;
    }

    /// <summary>
    /// The visual in the campaign map for a mission.
    /// </summary>
    public class MissionItemOrg: MonoBehaviour, IViewOrganizer
    {
        /// <summary>
        /// Invoked by OnItemButton with this node; when it is unset, a press plays no sound and
        /// does nothing.
        /// </summary>
        public Action<MissionItemOrg> onButtonPressed;

        [SerializeField]
        private TMP_Text missionLabel;

        [SerializeField]
        private Image highlightImage;

        [SerializeField]
        private MissionStarOrg missionStarOrg;

        [SerializeField]
        private Image lockIcon;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Image lastNode;

        private bool _isMissionAvailable;

        protected MissionItemOrgParameters p;
        protected CampaignDefinitionInfo cdi;
        protected Button btn;
        /// <summary>
        /// Guards the tick subscription, so repeated Populate calls add OnTimer only once.
        /// </summary>
        protected bool isInitialized;

        public bool isMissionAvailable
        {
            get
            {
                return _isMissionAvailable;
            }
            // Also sets the button's interactable state and shows the lock icon when unavailable.
            // Before PopulateInfo fetches the button, only the lock icon follows the value.
            set
            {
                _isMissionAvailable = value;

                if(btn != null)
                {
                    btn.interactable = isMissionAvailable;
                }

                if(lockIcon != null)
                {
                    lockIcon.gameObject.SetActive(!isMissionAvailable);
                }
            }
        }

        public MissionDefinitionInfo myMissionDefinitionInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Display string for the time left until attempt tickets reset, refreshed on each tick by
        /// OnTimer; it is null whenever the mission is playable or not limited.
        /// </summary>
        public string attemptTicketsTimeLeft
        {
            get;
            set;
        }

        public void Populate(IViewOrganizerParameter parameters)
        {
            // The cast throws if a different parameter type is passed.
            p = (MissionItemOrgParameters)parameters;

            PopulateInfo();

            // PopulateInfo runs on every call, but the subscription is made only once.
            if(!isInitialized)
            {
                isInitialized = true;
                p.timeService.s.tick += OnTimer;
            }
        }

        protected void PopulateInfo()
        {
            // msi is null when the player has no state for this mission, and the stars then show
            // 0.
            MissionDefinitionInfo mdi = p.campaignsService.GetMissionInfo(p.missionId);
            MissionStateInfo msi = p.playerService.GetMission(p.missionId);

            btn = GetComponent<Button>();
            myMissionDefinitionInfo = mdi;
            // The campaign is kept for the borrow flag and the ticket reset hour used later; a
            // null mdi would throw here.
            cdi = p.campaignsService.GetCampaignForMission(mdi.id);

            missionLabel.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(myMissionDefinitionInfo));

            highlightImage.sprite = p.assetsManagementService.GetIcon("icon_mission_selected");
            lockIcon.sprite = p.assetsManagementService.GetIcon("icon_mission_locked");

            if (missionStarOrg != null)
            {
                if (msi != null)
                {
                    missionStarOrg.SetStarLevel(msi.stars);
                }
                else
                {
                    missionStarOrg.SetStarLevel(0);
                }
            }

            if(lastNode != null)
            {
                lastNode.gameObject.SetActive(p.campaignsService.IsLastMission(mdi.id, mdi.sectorID));
            }

            // The icon comes from the first tag of the mission's set piece, so tag T gives
            // "icon_mission_T". With no matching set or no tags, the sprite is left unchanged.
            if(icon != null)
            {
                List<string> sets = p.setRulesService.GetSetNames();
                if (sets != null && sets.Contains(mdi.missionSetPiece))
                {
                    SetDefinition sd = p.setRulesService.GetSetDefinition(sets[sets.IndexOf(mdi.missionSetPiece)]);
                    if (sd != null && sd.tags != null && sd.tags.Count > 0)
                    {
                        string tag = sd.tags[0];
                        icon.sprite = p.assetsManagementService.GetIcon("icon_mission_" + tag );
                    }
                }
            }

            // Set last so the button fetched above is updated too.
            isMissionAvailable = p.isAvailable;
        }

        public bool IsAvailable()
        {
            return isMissionAvailable;
        }

        /// <summary>
        /// Shows or hides the highlight and switches the label between the selected and unselected
        /// tab colours.
        /// </summary>
        public void ShowHighlight(bool show)
        {
            if (highlightImage != null)
            {
                highlightImage.gameObject.SetActive(show);
            }

            if (missionLabel != null)
            {
                if (show == true)
                {
                    missionLabel.color = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
                }
                else
                {
                    missionLabel.color = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
                }
            }
        }

        /// <summary>
        /// This check and the two below it ask the player service about the mission stored by the
        /// last PopulateInfo.
        /// </summary>
        public bool CanStartLimitedAttemptMission()
        {
            return p.playerService.CanStartLimitedAttemptMission(myMissionDefinitionInfo.id);
        }

        public bool CanStartMission()
        {
            return p.playerService.CanStartMission(myMissionDefinitionInfo.id);
        }

        public bool CanSimulateMission()
        {
            return p.playerService.CanSimulateMission(myMissionDefinitionInfo.id);
        }

        /// <summary>
        /// Looks the definition up again by id instead of reusing myMissionDefinitionInfo.
        /// preventPlayerTag and hideWaveAndEnvironmentData keep their false defaults.
        /// </summary>
        public void StartMission(string missionId, List<string> selectedCharacters, BorrowCardInfo borrowed)
        {
            var param = new StartMissionParams();
            param.missionInfo = p.campaignsService.GetMissionInfo(missionId);
            param.charactersUsed = selectedCharacters;
            param.borrowed = borrowed;

            p.startMissionSignal.Dispatch(param);
        }

        public void ShowPartySelectionPopup(string missionId)
        {
            // When CanStartMission is false, ShowStore opens the energy refresh purchase popup
            // instead.
            if (CanStartMission())
            {
                // The limited-attempt check uses the passed id, while the ticket check uses this
                // node's mission; if it is limited and out of attempts, the player is offered a
                // purchase.
                if (p.playerService.IsLimitedAttemptMission(missionId) == true && CanStartLimitedAttemptMission() == false)
                {
                    AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
                    ShowNeedMoreAttemptTickets(missionId);
                }
                else
                {
                    var param = new SquadSelectionViewParams();
                    param.missionDefinitionInfo = p.campaignsService.GetMissionInfo(myMissionDefinitionInfo.id);
                    param.setName = param.missionDefinitionInfo.missionSetPiece;
                    // Squad selection reports back through OnCharactersSelected, which starts the
                    // mission.
                    param.selectionCompleteCallback = OnCharactersSelected;
                    // cdi comes from PopulateInfo, so Populate must have run first.
                    param.canBorrowCards = cdi.canBorrowCards;

                    p.showSquadSelectionViewSignal.Dispatch(param);
                    AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
                }
            }
            else
            {
                ShowStore();
            }
        }

        public void ShowStore()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            var quickPurchaseParams = new QuickPurchasePopupViewParams();
            quickPurchaseParams.productID = p.gameRulesService.GetEnergyRefreshStoreProductID();
            p.showQuickPurchasePopupViewSignal.Dispatch(quickPurchaseParams);
        }

        /// <summary>
        /// Offers one attempt at the reset cost for the number bought today, with a title counting
        /// down to the ticket reset hour. Throws if the campaign has no attempt ticket or no reset
        /// cost entries.
        /// </summary>
        public void ShowNeedMoreAttemptTickets(string missionId)
        {
            CampaignDefinitionInfo campaign = p.campaignsService.GetCampaignForMission(missionId);
            if (campaign.attemptTicket == null)
            {
                throw new Exception("Hard campaign - expected a valid attemptTicket info");
            }

            if (campaign.attemptTicket.resetCost == null || campaign.attemptTicket.resetCost.Count < 1)
            {
                throw new Exception("Invalid attemptTicket info");
            }

            // Calculate how many attempt tickets they purchased today for this specific campaign so we can determine the reset cost
            int purchasedToday = p.playerService.GetAttemptTicketAmountPurchasedToday(missionId);
            // Only the first returned cost appears in the button text and the owned amount.
            var resetCosts = campaign.attemptTicket.GetResetCost(purchasedToday);

            // Create a popup asking them if they would like to purchase a single attempt
            var param = new Panel2ChoiceInfo();

            // Button - 1 Attempt
            param.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Purchase") + " " + resetCosts[0].quantity.ToString("N0") + " " + resetCosts[0].currency + "\n" + LocalizationManager.GetInstance().GetString("kLang_InventoryItemDetails.YouOwn") + MonocleGameConstants.FormatLargeNumber(p.playerService.GetAmount(resetCosts[0].currency));

            // Choosing option 2 dispatches the reset request; no callback is set for the other
            // option here.
            param.option2ButtonCallback = delegate
            {
                PurchaseSimsTickets(missionId);
            };

            // Description text
            List<string> locParams = new List<string>();
            locParams.Add(campaign.attemptTicket.maxDaily.ToString());
            param.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Campaign.RunOutOfSims", locParams);

            // Title
            locParams.Clear();
            TimeSpan timeLeftTillReset = p.timeService.GetTimeLeftTillNextReset(campaign.attemptTicket.resetHour);
            // Only the hours and minutes parts appear, so 1 day 3 h 5 m left shows "3 h 5 m".
            string timeLeftTillResetString = string.Format("{0:D} h {1:D} m", timeLeftTillReset.Hours, timeLeftTillReset.Minutes);
            locParams.Add(timeLeftTillResetString);
            param.titleText = LocalizationManager.GetInstance().GetString("kLang_Campaign.ReadyIn", locParams);

            p.showPopup2ChoiceSignal.Dispatch(param);
        }

        /// <summary>
        /// The purchase goes out only as a signal, and its result is handled by whatever listens to
        /// it.
        /// </summary>
        protected void PurchaseSimsTickets(string missionId)
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            // Dispatch a reset sim request to the controller
            var param = new ResetAttemptTicketsParams();
            param.missionId = missionId;
            p.resetAttemptTicketsSignal.Dispatch(param);
        }

        public void OnItemButton()
        {
            if (onButtonPressed != null)
            {
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Select);

                onButtonPressed.Invoke(this);
            }
        }

        /// <summary>
        /// Runs on each time service tick once Populate has subscribed, and only updates
        /// attemptTicketsTimeLeft.
        /// </summary>
        protected void OnTimer()
        {
            if (myMissionDefinitionInfo != null)
            {
                if (p.playerService.IsLimitedAttemptMission(myMissionDefinitionInfo.id))
                {
                    if (p.playerService.GetAttemptTicketsForMission(myMissionDefinitionInfo.id, false) <= 0)
                    {
                        //It's a limited mission and you cannot play the mission
                        //Show the time left until you can come back and play the mission
                        TimeSpan timeLeftTillReset = p.timeService.GetTimeLeftTillNextReset(cdi.attemptTicket.resetHour);
                        attemptTicketsTimeLeft = p.timeService.s.TimeSpanAsDisplayString(timeLeftTillReset, true);
                        return;
                    }
                }
            }

            // Reached for unlimited missions, for missions with tickets left, and before any
            // definition is set.
            attemptTicketsTimeLeft = null;
        }

        /// <summary>
        /// Squad selection callback; it starts the mission passed back to it, not necessarily this
        /// node's.
        /// </summary>
        protected void OnCharactersSelected(MissionDefinitionInfo missionDefinitionInfo, List<string> selectedCharacters, BorrowCardInfo borrowed)
        {
            this.StartMission(missionDefinitionInfo.id, selectedCharacters, borrowed);
        }
    }
}
