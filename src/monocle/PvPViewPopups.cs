/*
 * A PvP popup that shows either a territory details panel or a leaderboard panel, and turns an
 * opponent pick into a battle or a purchase offer. OnBattleSelected first checks the daily attempt
 * limit and then checks for an available attempt. When the player is blocked, it prices a reset or
 * a hurry, then opens either a gem store offer or a purchase confirmation, depending on whether
 * every cost option is affordable. The params from the last Show are kept so the store-close and
 * battle-error paths can reopen the same panel. Squad selection returns through
 * OnCharactersSelected, which builds the battle request from the opponent remembered earlier.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class PvPViewPopups : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// Shown instead of the leaderboard when the Show params ask for territory details.
        /// </summary>
        [UnityEngine.SerializeField]
        private PvP3DViewTerritoryDetailsPanel pvPIslandTerritoryDetailsPanel;
        [UnityEngine.SerializeField]
        private PvPLeaderboardPanelOrg leaderboardPanelOrg = null;

        /// <summary>
        /// Set in OnBattleSelected and read later in OnCharactersSelected, so a squad selection
        /// must follow an opponent pick.
        /// </summary>
        private PvpLeaderboardEntryInfo opponentPlayerInfo;

        /// <summary>
        /// Null until Show runs. OnStoreClosed, OnStartPvPBattleError and SendFtueManagerTrigger
        /// all reuse it.
        /// </summary>
        private PvPViewPopupsParams currentPvPViewPopupsParams;

        [Inject] public PlayerService playerService { get; set; }
        [Inject] public FtueManagerService ftueManagerService { get; set; }
        [Inject] public IslandPvPRulesService islandPvpRulesService { get; set; }
        [Inject] public MonocleAssetsManagementService assetsMgtService { get; set; }
        [Inject] public SetRulesService setRulesService { get; set; }
        [Inject] public CardDefinitionService cardDefinitionService { get; set; }
        [Inject] public PvPRulesService pvpRulesService { get; set; }
        [Inject] public jalvabex.prirovex.sharedcomponents.core.TimeService timeService { get; set; }
        [Inject] public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject] public CardRulesService cardRulesService { get; set; }


        // Popup Managers
        [Inject] public ShowPopup1ChoiceSignal<jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo> showPopup1Signal { get; set; }
        [Inject] public ShowPopup2ChoiceSignal<jalvabex.prirovex.sharedcomponents.popupmanager.Panel2ChoiceInfo> showPopup2Signal { get; set; }

        // Popup Views
        [Inject] public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }
        [Inject] public ResetPvPAttemptsSignal<ResetPvPAttemptsParams> resetPvPAttemptsSignal { get; set; }
        [Inject] public HurryPvPTicketSignal<HurryPvPTicketParams> hurryPvPTicketSignal { get; set; }

        [Inject] public ShowSquadSelectionViewSignal<SquadSelectionViewParams> showPartySelectPopupViewSignal { get; set; }


        // PvP
        [Inject] public StartPvPBattleSignal<StartPvPBattleParams> startPvPBattleSignal { get; set; }

        // Signals
        [Inject] public jalvabex.prirovex.sharedcomponents.popupmanager.ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
        [Inject] public jalvabex.prirovex.sharedcomponents.core.IServerService serverService { get; set; }



        //------------------
        // Events
        //------------------
        [Inject] public ShowPlayerDetailsPopupViewSignal<string> showPlayerDetailsPopupViewSignal { get; set; }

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

        /// <summary>
        /// Both panels are hidden first, so exactly one of them is visible after Show, chosen by
        /// showTerritoryDetails.
        /// </summary>
        public void Show(PvPViewPopupsParams viewParams)
        {
            this.gameObject.SetActive(true);

            this.pvPIslandTerritoryDetailsPanel.Hide();
            this.leaderboardPanelOrg.Hide();

            this.currentPvPViewPopupsParams = viewParams;

            if (this.currentPvPViewPopupsParams.showTerritoryDetails)
            {
                this.pvPIslandTerritoryDetailsPanel.Show(this, this.currentPvPViewPopupsParams.islandTerritoryDefinition, this.currentPvPViewPopupsParams.opponentsAtLocation);
            }
            else
            {
                this.leaderboardPanelOrg.Show(this);
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public bool OnNavBackButtonTriggered()
        {
            this.Hide();
            return true;
        }

        /// <summary>
        /// Only the next-territory-opponent element is resolved. For any other element, rt stays
        /// null and the callback is never invoked.
        /// </summary>
        public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
        {
            RectTransform rt = null;

            switch(highlight.highlightElement)
            {
                case FtueSequenceStepHighlight.HighlightElements.PvpView_NextValidTerritoryOpponent:
                {
                    rt = this.pvPIslandTerritoryDetailsPanel.GetOpponentButtonRect();
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                    break;
                }
            }

            if(rt != null)
            {
                highlight.element = rt;
                callback(highlight);
            }
        }

        /// <summary>
        /// Sends the PvPViewEntered trigger so the FTUE can resume on the underlying PvP view once
        /// this popup closes.
        /// </summary>
        public void OnCancelButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
            this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PvPViewEntered);

            this.pvPIslandTerritoryDetailsPanel.Hide();
            this.Hide();
        }

        /// <summary>
        /// Branch order matters. The daily limit is checked before attempt availability, so a
        /// capped player is offered a reset rather than a hurry.
        /// </summary>
        public void OnBattleSelected(PvpLeaderboardEntryInfo playerEntryInfo)
        {
            this.opponentPlayerInfo = playerEntryInfo;

            // Check if player has a ticket, otherwise show popup to buy one
            if (this.playerService.HasReachedDailyPvPAttemptLimit())
            {
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);

                // Each reset purchased today can change the price, so the count is passed to the
                // rules service.
                int resetsPurchasedToday = this.playerService.GetPvPDailyResetAmountPurchasedToday();
                ReadOnlyCollection<CostOptionInfo> resetCost = this.pvpRulesService.GetResetCost(resetsPurchasedToday);

                // Affordability fails if any single cost option is missing from inventory.
                // hasGemQuantity keeps the quantity of the last option whose currency is exactly
                // "Gem", or 0 if there is none. For example, costs [Gem:50] with 30 gems held give
                // hasEnoughResources false and hasGemQuantity 50, which leads to the store popup.
                bool hasEnoughResources = true;
                string need = string.Empty;
                int hasGemQuantity = 0;
                for (int i = 0; i < resetCost.Count; i++)
                {
                    if (i > 0)
                    {
                        need += "\n";
                    }
                    need += resetCost[i].currency + ":" + resetCost[i].quantity;

                    if (!this.playerService.HasInventoryItem(resetCost[i].quantity, resetCost[i].currency))
                    {
                        hasEnoughResources = false;
                    }

                    if (resetCost[i].currency.Equals("Gem"))
                    {
                        hasGemQuantity = resetCost[i].quantity;
                    }
                }

                // When the player cannot pay, the second button opens the gem store instead of
                // buying the reset.
                if (!hasEnoughResources)
                {
                    Panel2ChoiceInfo strips = new Panel2ChoiceInfo();
                    strips.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTicketsTitle");

                    {
                        List<string> localStrings = new List<string>();
                        // The description's arguments are the gem price followed by the maximum
                        // daily attempt count, in that order.
                        localStrings.Add(hasGemQuantity.ToString());
                        localStrings.Add(this.pvpRulesService.GetMaxDailyPvPAttempts().ToString());
                        strips.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTickets", localStrings);
                    }

                    strips.option2ButtonCallback        = GoToGemStore;
                    strips.option2ButtonText            = LocalizationManager.GetInstance().GetString("kLang_Button.Store");

                    this.showPopup2Signal.Dispatch(strips);
                }
                else
                {
                    Panel2ChoiceInfo info = new Panel2ChoiceInfo();
                    info.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTicketsTitle");
                    
                    {
                        List<string> localStrings = new List<string>();
                        localStrings.Add(hasGemQuantity.ToString());
                        localStrings.Add(this.pvpRulesService.GetMaxDailyPvPAttempts().ToString());
                        info.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTickets", localStrings);
                    }

                    // Relies on GetResetCost returning at least one option. With an empty list,
                    // the loop leaves hasEnoughResources true and resetCost[0] throws.
                    info.option2ButtonCallback          = OnBuyResetConfirm;
                    info.option2ButtonCost              = resetCost[0];

                    this.showPopup2Signal.Dispatch(info);
                }
            }
            else if (this.playerService.HasAvailablePvPAttempt())
            {
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);

                SquadSelectionViewParams selectionViewParams = new SquadSelectionViewParams();
                // PvP squad selection has no mission, so the view is driven by the opponent entry
                // and a set name instead.
                selectionViewParams.missionDefinitionInfo = null;
                // The card set is derived from the territory the opponent holds.
                selectionViewParams.setName = this.setRulesService.GetPvPSetName(this.opponentPlayerInfo.islandPvpTerritoryName);
                selectionViewParams.pvpLeaderboardEntryInfo = opponentPlayerInfo;
                selectionViewParams.selectionCompleteCallback = OnCharactersSelected;

                this.showPartySelectPopupViewSignal.Dispatch(selectionViewParams);

                // Hidden after dispatch; OnCharactersSelected later starts the battle using
                // opponentPlayerInfo.
                this.Hide();
            }
            else
            {
                // Reached when the daily limit is not hit but no attempt is ready. Here the offer
                // is to hurry the next attempt's regeneration.
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
                int hurryPurchaseCount = this.playerService.GetPvPHurryAmountPurchasedToday();
                // The hurry price depends on how many hurries were bought today, priced the same
                // way as resets above.
                ReadOnlyCollection<CostOptionInfo> resetCost = this.pvpRulesService.GetHurryRegenCost(hurryPurchaseCount);

                bool hasEnoughResources = true;
                string need = string.Empty;
                int hasGemQuantity = 0;
                for (int i = 0; i < resetCost.Count; i++)
                {
                    if (i > 0)
                    {
                        need += "\n";
                    }
                    need += resetCost[i].currency + ":" + resetCost[i].quantity;

                    if (!this.playerService.HasInventoryItem(resetCost[i].quantity, resetCost[i].currency))
                    {
                        hasEnoughResources = false;
                    }

                    if (resetCost[i].currency.Equals("Gem"))
                    {
                        hasGemQuantity = resetCost[i].quantity;
                    }
                }


                if (!hasEnoughResources)
                {
                    Panel2ChoiceInfo strips = new Panel2ChoiceInfo();
                    strips.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTicketsTitle");
                    
                    {
                        List<string> localStrings = new List<string>();
                        localStrings.Add(hasGemQuantity.ToString());
                        localStrings.Add(this.pvpRulesService.GetMaxDailyPvPAttempts().ToString());
                        strips.descriptionText              = LocalizationManager.GetInstance().GetString("kLang_PvP.WaitForPvPAttemptTicket", localStrings);
                    }

                    strips.option2ButtonCallback        = GoToGemStore;
                    strips.option2ButtonText            = LocalizationManager.GetInstance().GetString("kLang_Button.Store");
                        
                    this.showPopup2Signal.Dispatch(strips);
                }
                else
                {
                    Panel2ChoiceInfo info = new Panel2ChoiceInfo();
                    info.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTicketsTitle");
                    // Unlike the other popups in this method, this description is fetched without
                    // arguments.
                    info.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.WaitForPvPAttemptTicket");
                    info.option2ButtonCallback = OnBuyHurryConfirm;
                    // Like the reset branch, this assumes at least one hurry cost option.
                    info.option2ButtonCost = resetCost[0];

                    this.showPopup2Signal.Dispatch(info);
                }
            }
        }

        /// <summary>
        /// Hides this popup before opening the store. OnStoreClosed then reopens it with the same
        /// params.
        /// </summary>
        public void GoToGemStore()
        {
            this.Hide();
            
            StoreViewParams svParams    = new StoreViewParams(false, OnStoreClosed, "gemStore");
            this.showStoreSignal.Dispatch(svParams);
        }

        public void OnStoreClosed()
        {
            this.Show(this.currentPvPViewPopupsParams);
        }

        /// <summary>
        /// Sends empty params; the purchase itself is handled by whatever listens to the reset
        /// signal.
        /// </summary>
        public void OnBuyResetConfirm()
        {
            ResetPvPAttemptsParams arg1 = new ResetPvPAttemptsParams();
            this.resetPvPAttemptsSignal.Dispatch(arg1);
        }

        public void OnBuyHurryConfirm()
        {
            HurryPvPTicketParams args   = new HurryPvPTicketParams();
            this.hurryPvPTicketSignal.Dispatch(args);
        }

        /// <summary>
        /// The mission argument is ignored. A borrowed card only produces a warning, and the battle
        /// still starts without it.
        /// </summary>
        public void OnCharactersSelected(MissionDefinitionInfo missionDefinitionInfo, List<string> selectedCharacters, BorrowCardInfo borrowed)
        {
            if(borrowed != null)
            {
                Debug.LogWarning("Tried to take borrowed card into PvP!");
            }

            Debug.Log("OnCharactersSelected:" + this.opponentPlayerInfo.playerInfo.name);

            StartPvPBattleParams arg1 = new StartPvPBattleParams();
            // Opponent id and rank come from the entry stored in OnBattleSelected; the player's
            // own rank is read fresh from the service.
            arg1.opponentID = this.opponentPlayerInfo.playerInfo.id;
            arg1.errorCallback = this.OnStartPvPBattleError;
            arg1.opponentCurrentRank = this.opponentPlayerInfo.rank;
            arg1.playerCurrentRank = this.playerService.GetPlayerIslandPvPRank();
            arg1.squadIDs.AddRange(selectedCharacters);

            this.startPvPBattleSignal.Dispatch(arg1);
            this.Hide();
        }

        /// <summary>
        /// Reopens the last popup, then shows the error. errorMessage is used as a localization
        /// key, not as display text.
        /// </summary>
        public void OnStartPvPBattleError(string errorMessage)
        {
            this.Show(this.currentPvPViewPopupsParams);

            Panel1ChoiceInfo message = new Panel1ChoiceInfo();
            message.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            message.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
            message.descriptionText = LocalizationManager.GetInstance().GetString(errorMessage);

            this.showPopup1Signal.Dispatch(message);
        }

        /// <summary>
        /// Sends the trigger through the parent view when the params name one; otherwise it goes
        /// directly to the FTUE service.
        /// </summary>
        public void SendFtueManagerTrigger()
        {
            if (this.currentPvPViewPopupsParams.parentPvPView != null)
            {
                this.currentPvPViewPopupsParams.parentPvPView.SendFtueManagerTrigger();
            }
            else
            {
                this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PvPViewEntered);
            }
        }

        public void OnPlayerModelUpdated()
        {

        }
    }
}
