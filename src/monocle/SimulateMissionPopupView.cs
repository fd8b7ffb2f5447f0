/*
 * Handles a request to simulate a mission. Show stores the mission and chooses one of three
 * outcomes: a quick-purchase popup for an energy refresh, a prompt to buy more attempt tickets, or
 * the simulate panel with a count slider. Every check and cost calculation reads
 * missionDefinitionInfo, so Show must set it first. On accept, the chosen count goes out through
 * SimulateMissionSignal with OnSimulateSuccess as its callback. That callback shows the rewards
 * popup, and closing the rewards popup hides this view and may trigger a level-up. Buying attempt
 * tickets re-enters through ShowSimulatePanel once the reset completes. Update redraws the costs
 * every frame from the slider and energyCost.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class SimulateMissionPopupView : View
    {

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public SimulateMissionSignal<SimulateMissionParams> simulateMissionSignal { get; set; }

        [Inject]
        public CampaignsService campaignService { get; set; }

        [Inject]
        public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }

        [Inject]
        public GameRulesService gameRulesService { get; set; }

        [Inject]
        public ShowMissionRewardsPopupViewSignal<MissionRewardsPopupViewParams> showMissionRewardsPopupViewSignal { get; set; }

        [Inject]
        public TimeService timeService { get; set; }

        [Inject]
        public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2ChoiceSignal { get; set; }

        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1ChoiceSignal { get; set; }

        [Inject]
        public ResetAttemptTicketsSignal<ResetAttemptTicketsParams> resetAttemptTicketsSignal { get; set; }

        [Inject]
        public LevelUpPlayerSignal<System.Action> levelUpPlayerSignal { get; set; }

        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject]
        public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal { get; set; }

        [SerializeField]
        private GameObject simulatePanel;

        [SerializeField]
        private Slider countSlider;

        [SerializeField]
        private TMP_Text costLabel1;

        [SerializeField]
        private Image costImage1;

        [SerializeField]
        private TMP_Text costLabel2;

        [SerializeField]
        private Image costImage2;

        [SerializeField]
        private Button acceptButton;

        [SerializeField]
        private TMP_Text acceptButtonLabel;

        /// <summary>
        /// Energy cost of a single simulation, set in ShowSimulatePanel and multiplied by the
        /// slider count in UpdateValues.
        /// </summary>
        protected int energyCost;
        /// <summary>
        /// Mission currently being handled; set by Show and read by every check, UpdateValues and
        /// the accept handler.
        /// </summary>
        private MissionDefinitionInfo missionDefinitionInfo;

        protected override void Awake()
        {
            base.Awake();
        }

        void Update()
        {
            UpdateValues();
        }

        /// <summary>
        /// Needs both the simulate check (which also needs at least one sim ticket) and the start
        /// check to pass. If either fails, the energy quick-purchase popup is shown instead. A
        /// limited-attempt mission with no attempts left goes to the ticket-reset prompt.
        /// </summary>
        public void Show(SimulateMissionPopupViewParams showParams)
        {

            missionDefinitionInfo = showParams.missionDefinitionInfo;

            if (CanSimulateMission() && CanStartMission())
            {
                if (playerService.IsLimitedAttemptMission(missionDefinitionInfo.id) && !CanStartLimitedAttemptMission())
                {
                    ShowNeedMoreAttemptTickets(missionDefinitionInfo.id);
                }
                else {
                    ShowSimulatePanel();
                }
            }
            else {
                ShowStore();
            }
        }

        /// <summary>
        /// Only dispatches the quick-purchase signal for the energy refresh product; this view is
        /// not activated.
        /// </summary>
        public void ShowStore()
        {
            QuickPurchasePopupViewParams _params = new QuickPurchasePopupViewParams();
            _params.productID = gameRulesService.GetEnergyRefreshStoreProductID();
            showQuickPurchasePopupViewSignal.Dispatch(_params);
        }

        /// <summary>
        /// The slider spans 0 to the available attempt count and starts at 1. Unity's Slider clamps
        /// its value to that range, so with 0 attempts available the value becomes 0 and
        /// UpdateValues disables the accept button. UpdateValues runs before the panel is
        /// activated, so the first visible frame already shows the right costs.
        /// </summary>
        public void ShowSimulatePanel()
        {
            energyCost = campaignService.GetEnergyCostForMission(missionDefinitionInfo.id);
            countSlider.minValue = 0;
            countSlider.maxValue = playerService.GetAvailableMissionAttempts(missionDefinitionInfo.id, true);
            countSlider.value = 1;
            UpdateValues();
            gameObject.SetActive(true);
            simulatePanel.SetActive(true);

        }
        protected void SimulateMission(string missionId, int numTimes)
        {

            SimulateMissionParams _params = new SimulateMissionParams();
            _params.missionDefID = missionId;
            _params.timesToSim = numTimes;
            // The rewards popup opens only once simulation reports success; OnAcceptButton hides
            // this view straight after dispatching.
            _params.callback = OnSimulateSuccess;

            simulateMissionSignal.Dispatch(_params);
        }

        public void OnSimulateSuccess(CompleteMissionResponse response)
        {
            MissionRewardsPopupViewParams _params = new MissionRewardsPopupViewParams();
            _params.rewardsList = response.inventoryRewards;
            _params.closeCallback = OnResultsClosed;
            showMissionRewardsPopupViewSignal.Dispatch(_params);
        }

        public void OnResultsClosed()
        {
            Hide();

            if (playerService.CanPlayerLevelUp())
            {
                // The level-up is dispatched with an empty continuation, so nothing further
                // happens here after it.
                levelUpPlayerSignal.Dispatch(() => { });
            }
        }

        public bool CanStartLimitedAttemptMission()
        {
            return playerService.CanStartLimitedAttemptMission(missionDefinitionInfo.id);
        }


        public bool CanSimulateMission()
        {
            return playerService.CanSimulateMission(missionDefinitionInfo.id) && playerService.GetSimTickets() > 0;
        }

        public bool CanStartMission()
        {
            return playerService.CanStartMission(missionDefinitionInfo.id);
        }


        /// <summary>
        /// Offers a paid reset of attempt tickets. It throws when the mission's campaign has no
        /// attemptTicket data or no reset cost for today's purchase count. The reset cost depends
        /// on how many resets were bought today.
        /// </summary>
        public void ShowNeedMoreAttemptTickets(string missionId)
        {
            CampaignDefinitionInfo _campaignDefinitionInfo = campaignService.GetCampaignForMission(missionId);
            if (_campaignDefinitionInfo.attemptTicket == null)
            {
                throw new Exception("Hard campaign - expected a valid attemptTicket info");
            }

            int _timesPurchasedToday = playerService.GetAttemptTicketAmountPurchasedToday(missionId);
            ReadOnlyCollection<CostOptionInfo> _resetCost = _campaignDefinitionInfo.attemptTicket.GetResetCost(_timesPurchasedToday);
            if (_resetCost == null || _resetCost.Count < 1)
            {
                throw new Exception("Invalid attemptTicket info");
            }

            Panel2ChoiceInfo _popupInfo = new Panel2ChoiceInfo();
            // The button shows only the first cost option, while the affordability check below is
            // made against the whole cost list.
            _popupInfo.option2ButtonCost = _resetCost[0];
            _popupInfo.option2ButtonCallback = () =>
            {
                if (playerService.CanAfford(_resetCost))
                {
                    // When the player can afford it, the reset request is sent; otherwise a
                    // one-choice "not enough gems" popup appears and nothing is bought.
                    PurchaseSimsTickets(missionId);
                }
                else {
                    Panel1ChoiceInfo _1popupInfo = new Panel1ChoiceInfo();
                    _1popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Store.NotEnoughGems");
                    _1popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Store_Desc.NotEnoughGems");
                    showPopup1ChoiceSignal.Dispatch(_1popupInfo);
                }

            };

            List<string> _formatArgs = new List<string>();
            _formatArgs.Add(_campaignDefinitionInfo.attemptTicket.maxDaily.ToString());
            _popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Campaign.RunOutOfSims", _formatArgs);

            // The argument list is reused: after the description text is built it is cleared, so
            // the title format gets only the time string.
            _formatArgs.Clear();
            TimeSpan _timeLeft = timeService.GetTimeLeftTillNextReset(_campaignDefinitionInfo.attemptTicket.resetHour);
            // Formats hours and minutes without padding, e.g. a TimeSpan of 2 h 5 min gives "2 h 5
            // m".
            string _timeLeftString = string.Format("{0:D} h {1:D} m", _timeLeft.Hours, _timeLeft.Minutes);
            _formatArgs.Add(_timeLeftString);
            _popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Campaign.ReadyIn", _formatArgs);

            showPopup2ChoiceSignal.Dispatch(_popupInfo);
        }

        protected void PurchaseSimsTickets(string missionId)
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            ResetAttemptTicketsParams _params = new ResetAttemptTicketsParams();
            _params.missionId = missionId;
            // After the reset succeeds, ShowSimulatePanel reopens the panel with the recalculated
            // attempt count as the slider maximum.
            _params.callback = ShowSimulatePanel;
            resetAttemptTicketsSignal.Dispatch(_params);
        }




        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void UpdateValues()
        {

            // The cast truncates any fractional slider value, e.g. 2.7 becomes 2.
            int numSims = (int)countSlider.value;

            costLabel1.text = numSims.ToString();

            if (playerService.IsLimitedAttemptMission(missionDefinitionInfo.id))
            {
                costLabel1.text = numSims.ToString();
            }

            // The icon is replaced only when the asset service returns a sprite; otherwise the
            // image keeps its current sprite.
            Sprite _simTicketIcon = assetsMgtService.GetIcon("SimTicket");
            if (_simTicketIcon != null)
            {
                costImage1.sprite = _simTicketIcon;
            }

            // The energy cost row is shown only for missions that cost energy; for example, a cost
            // of 6 with 3 simulations shows 18. At 0 cost both the label and the image are hidden.
            if (energyCost > 0)
            {
                costLabel2.gameObject.SetActive(true);
                costImage2.gameObject.SetActive(true);

                costLabel2.text = (energyCost * numSims).ToString();
                Sprite _energyIcon = assetsMgtService.GetIcon("Energy");
                if (_energyIcon != null)
                {
                    costImage2.sprite = _energyIcon;
                }
            }
            else {
                costLabel2.gameObject.SetActive(false);
                costImage2.gameObject.SetActive(false);
            }

            // Zero simulations cannot be accepted: the button is made non-interactable and its
            // label greyed.
            if (numSims <= 0)
            {
                acceptButton.interactable = false;
                acceptButtonLabel.color = Color.gray;
            }
            else {
                acceptButton.interactable = true;
                acceptButtonLabel.color = Color.white;
            }
        }

        public void OnSliderChanged()
        {
            UpdateValues();
        }

        public void OnAcceptButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            // The same truncated slider count that UpdateValues displays is the one sent to the
            // simulation request.
            int numSims = (int)countSlider.value;
            SimulateMission(missionDefinitionInfo.id, numSims);
            Hide();
        }

        public void OnCancelButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
            Hide();
        }

        public void OnPlusButton()
        {
            // The slider clamps these steps, so pressing plus at the maximum or minus at 0 leaves
            // the value unchanged.
            countSlider.value++;
        }

        public void OnMinusButton()
        {
            countSlider.value--;
        }
    }

}
