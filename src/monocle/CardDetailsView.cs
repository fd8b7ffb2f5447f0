/*
 * Runs the card-details screen for one card picked from a filtered list of card definition IDs.
 * From here the player can step between cards, unlock or evolve them, open training and view card
 * info. Show or a scroll selection sets the list and index. DisplayCardDetails then resolves the
 * current card ID, asks the character renderer to load it, repopulates the panel through
 * RefreshView and sends an FTUE trigger. The current index is kept both in filteredCardListIndex
 * and in the stored view params. DisplayCardDetails reloads it from the params, so callers that
 * change the card write the new index there first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using strange.extensions.context.api;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine.Events;
using System.Linq;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using TMPro;

namespace jalvabex.prirovex.monocle
{
    public class CardDetailsView : strange.extensions.mediation.impl.View, IGameComponent<CardDetailsViewParams>, HideableGameComponent
    {
        #region Attributes
        /// <summary>
        /// Panel that Populate fills for the current card; its trainButton, shardButton and
        /// cardMainPanelOrg are reached directly to set interactability and to find FTUE highlight
        /// targets.
        /// </summary>
        [SerializeField]
        private CardDetailsPanelOrg cardDetailsPanelOrg;
        /// <summary>
        /// Spinner shown from the moment a character load is requested until
        /// CharacterFinishedLoading reports the matching ID.
        /// </summary>
        [SerializeField]
        private Image cardLoadingImage;

        /// <summary>
        /// Working copy of the card ID list taken from the view params; the index below points into
        /// it and falls back to 0 when out of range.
        /// </summary>
        private List<String> filteredCardList;
        private int filteredCardListIndex;
        /// <summary>
        /// Params object for the scroll panel, created once and refilled by
        /// GetAvailableSelectionParams on each call.
        /// </summary>
        private CharcterScrollPanelOrgParams _characterScrollPanelOrgParams;

        /// <summary>
        /// ID of the card being shown; it stays empty until the first DisplayCardDetails, and
        /// RefreshView does nothing while it is empty.
        /// </summary>
        private string currentCardDefinitionID = string.Empty;
        /// <summary>
        /// Params last handed in; they hold the list and index that DisplayCardDetails reloads when
        /// it is called without an argument.
        /// </summary>
        private CardDetailsViewParams currentCardDetailsViewParams;

        // loading character assets
        private string currentLoadingCardDefinitionID = string.Empty;

        #endregion

        #region SERVICES
        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        #endregion

        #region SIGNALS
        [Inject]
        public UnlockOrEvolveSignal<UnlockOrEvolveParams> unlockOrEvolveSignal { get; set; }

        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        [Inject]
        public ShowCharacterRenderViewSignal<CharacterRenderViewParams> showCharacterRenderViewSignal { get; set; }

        [Inject]
        public RotateCharacterRenderViewSignal<float> rotateCharacterRenderViewSignal { get; set; }

        [Inject]
        public TapCharacterRenderViewSignal<bool> tapCharacterRenderViewSignal { get; set; }

        [Inject]
        public IncreaseEquipmentLevelOnCardSignal<IncreaseEquipmentLevelOnCardParams> increaseEquipmentLevelOnCardSignal { get; set; }

        [Inject]
        public ShowEquipmentDetailsViewSignal<EquipmentDetailsViewParams> showEquipmentDetailsViewSignal { get; set; }

        [Inject]
        public ShowHudNavBackButtonSignal<bool,string> showHudNavBackButtonSignal { get; set; }
        #endregion

        #region POPUP SIGNALS
        [Inject]
        public ShowSkillUpgradePopupViewSignal<SkillDefinitionInfo, CardStateInfo> showSkillUpgradeViewSignal { get; set; }

        [Inject]
        public ShowCardLevelUpPopupViewSignal<bool, int, CardInfo, Action> showCardLevelUpPopupViewSignal { get; set; }

        [Inject]
        public ShowCardEquipmentLevelUpPopupViewSignal<CardInfo> showCardEquipmentLevelUpPopupViewSignal { get; set; }

        [Inject]
        public ShowInventoryItemFindViewSignal< ShowInventoryItemFindViewParams> showInventoryItemFindViewSignal { get; set; }

        [Inject]
        public ShowCardInfoViewSignal<CardInfoViewParams> showCardInfoViewSignal { get; set; }

        [Inject]
        public ShowTrainingViewSignal<TrainingViewParams> showTrainingViewSignal { get; set; }

        #endregion

        #region FTUE REFERENCES
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }
        #endregion

        #region METRICS
        [Inject]
        public TelemetryService telemetryService { get; set; }
        #endregion

        #region Train Card Orgs
        private CardTrainingPanelOrgParams _CardTrainingPanelOrgParams;
        /// <summary>
        /// Creates the params object on first use and re-copies the injected services into it on
        /// every call, so the returned object always carries the current injections.
        /// </summary>
        private CardTrainingPanelOrgParams GetCardTrainingPanelOrgParams()
        {
            if (_CardTrainingPanelOrgParams == null)
            {
                _CardTrainingPanelOrgParams = new CardTrainingPanelOrgParams();
            }
            _CardTrainingPanelOrgParams.assetsMgtService = assetsMgtService;
            _CardTrainingPanelOrgParams.cardDefinitionService = cardDefinitionService;
            _CardTrainingPanelOrgParams.cardRulesService = cardRulesService;
            _CardTrainingPanelOrgParams.playerService = playerService;
            _CardTrainingPanelOrgParams.showPopup1Signal = showPopup1Signal;
            _CardTrainingPanelOrgParams.ftueManagerService = ftueManagerService;


            return _CardTrainingPanelOrgParams;
        }
        #endregion

        #region Lifecycle
        public virtual void Init()
        {

        }
        #endregion

        #region Card Management
        /// <summary>
        /// Shows the card at the current index. A non-null argument replaces the stored params.
        /// Whenever stored params exist, the list and index are reloaded from them, so an
        /// argument-less call after scrolling, training or evolving picks up whatever index was
        /// last written into the params.
        /// </summary>
        private void DisplayCardDetails(CardDetailsViewParams viewParams = null)
        {
            if(viewParams != null)
            {
                currentCardDetailsViewParams = viewParams;
            }
            if(currentCardDetailsViewParams != null)
            {
                // Copies the list so the view's working list is a separate object from the list
                // held by the params.
                filteredCardList = new List<string>(currentCardDetailsViewParams.filteredCardList);
                filteredCardListIndex = currentCardDetailsViewParams.currentListIndex;
            }

            // Guards against an out-of-range index, including -1 from IndexOf on an ID that is not
            // in the list: with 5 cards, an index of 7 or -1 becomes 0 and the first card is
            // shown.
            if (filteredCardListIndex < 0 || filteredCardListIndex >= filteredCardList.Count)
            {
                filteredCardListIndex = 0;
            }

            currentCardDefinitionID = filteredCardList[filteredCardListIndex];

            // loading the character
            cardLoadingImage.gameObject.SetActive(true);

            // Records which card this load is for, so a finished-loading callback for a previously
            // requested card does not hide the spinner.
            currentLoadingCardDefinitionID = currentCardDefinitionID;
            cardDetailsPanelOrg.gameObject.SetActive(true);

            // Turns the character renderer on for this card, with its base shown; the renderer
            // reports back through CharacterFinishedLoading.
            CharacterRenderViewParams characterRenderViewParams = new CharacterRenderViewParams();
            characterRenderViewParams.enabled = true;
            characterRenderViewParams.cardDefinitionID = currentCardDefinitionID;
            characterRenderViewParams.showCharacterBase = true;
            characterRenderViewParams.finishedLoadingCallback = CharacterFinishedLoading;
            showCharacterRenderViewSignal.Dispatch(characterRenderViewParams);

            // populating the UI
            RefreshView();

            // send FTUE trigger
            Button firstSlotButton = cardDetailsPanelOrg.cardMainPanelOrg.GetFirstEquippableSlotButton();
            // Chooses one FTUE trigger by priority: an equippable slot comes before an unlockable
            // card, and otherwise the plain entered trigger is sent. UnlockOrEvolvePopupClosed
            // repeats the same choice.
            if (firstSlotButton != null)
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CardDetailsViewEntered_CanEquip);
            }
            else if (playerService.CanUnlockCard(currentCardDefinitionID) == true)
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CardDetailsViewEntered_CanUnlock);
            }
            else
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CardDetailsViewEntered);
            }

            cardDetailsPanelOrg.gameObject.SetActive(true);

            // show back button
            showHudNavBackButtonSignal.Dispatch(true, "Card Details");
        }

        /// <summary>
        /// Renderer callback. It hides the spinner only when the loaded ID equals the most recently
        /// requested one. For example, after scrolling from card A to card B, A's callback leaves
        /// the spinner up until B reports.
        /// </summary>
        public void CharacterFinishedLoading(string characterID)
        {
            if (currentLoadingCardDefinitionID.Equals(characterID))
            {
                cardLoadingImage.gameObject.SetActive(false);
            }
        }
        #endregion

        #region TRAINING
        /// <summary>
        /// Opens the training view for the given card with OnCardTrainingComplete as its completion
        /// callback, then refreshes this view while the training view is coming on.
        /// </summary>
        public void DisplayCardTraining(string cardID)
        {
            TrainingViewParams trainingViewParams = new TrainingViewParams();
            trainingViewParams.cardID = cardID;
            trainingViewParams.OnCardTrainingComplete = new Action<string>(OnCardTrainingComplete);

            showTrainingViewSignal.Dispatch(trainingViewParams);

            // refresh view before show training view completely comes on
            RefreshView();
        }

        /// <summary>
        /// Points the index at the trained card and writes it into the stored params, so the next
        /// argument-less DisplayCardDetails shows that card. An ID not in the list gives -1, which
        /// DisplayCardDetails turns into 0.
        /// </summary>
        protected void OnCardTrainingComplete(string cardID)
        {
            filteredCardListIndex = filteredCardList.IndexOf(cardID);
            currentCardDetailsViewParams.currentListIndex = filteredCardListIndex;
        }

        #endregion

        #region CHARACTER SCROLL BUTTONS
        /// <summary>
        /// Fills the scroll panel's params and wires OnScrollCharButton as its selection callback.
        /// With onlyBadgeForTraining set to false, the panel badges cards with all available
        /// upgrades rather than only with trainable levels.
        /// </summary>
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
            _characterScrollPanelOrgParams.onScrollCharCallback = OnScrollCharButton;
            _characterScrollPanelOrgParams.onlyBadgeForTraining = false;

            return _characterScrollPanelOrgParams;
        }
        #endregion

        #region HIDEABLE INTERFACE METHODS

        /// <summary>
        /// Activates the view before populating it, marks the resolved current card as selected in
        /// the panel, and then stores the params.
        /// </summary>
        public void Show(CardDetailsViewParams viewParams)
        {
            this.gameObject.SetActive(true);
            DisplayCardDetails(viewParams);

            cardDetailsPanelOrg.SelectInitialCard(currentCardDefinitionID);

            currentCardDetailsViewParams = viewParams;
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Repopulates the panel for the current card and list and sets the train button's
        /// interactable state from CanTrainCard; it is skipped while no card is selected.
        /// </summary>
        public void RefreshView()
        {
            if(string.IsNullOrEmpty(currentCardDefinitionID) == false)
            {
                cardDetailsPanelOrg.Populate(this, currentCardDefinitionID, filteredCardList);

                cardDetailsPanelOrg.trainButton.interactable = playerService.CanTrainCard(currentCardDefinitionID);
            }
        }

        /// <summary>
        /// Handles upgrading a card from a specific evolution level to the next, or unlocking the card
        /// for the first time
        /// </summary>
        public void UnlockOrEvolveACard()
        {
            // The cost depends on ownership: an owned card pays the evolution cost for its current
            // evoLevel, and an unowned card pays the unlock cost.
            int goldCost = 0;
            if(playerService.PlayerHasCard(currentCardDefinitionID) == true)
            {
                CardStateInfo cardState = playerService.GetCardStateInfo(currentCardDefinitionID);
                goldCost = cardRulesService.GetGoldCostToEvo(cardState.evoLevel);
            }
            else
            {
                goldCost = cardRulesService.GetGoldCostToUnlock();
            }

            // With 100 gold and a cost of 150, the player gets a one-button popup and nothing is
            // dispatched. With 150 or more, the unlock/evolve signal is sent and
            // UnlockOrEvolveACardComplete runs when it reports back.
            if(playerService.GetGold() < goldCost)
            {
                Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                panelInfo.titleText = "Missing Resource";
                panelInfo.descriptionText = "You don't have enough gold.";
                panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");

                showPopup1Signal.Dispatch(panelInfo);
            }
            else
            {
                UnlockOrEvolveParams unlockOrEvolveParams = new UnlockOrEvolveParams();
                unlockOrEvolveParams.cardDefinitionID = currentCardDefinitionID;
                unlockOrEvolveParams.callback = UnlockOrEvolveACardComplete;
                unlockOrEvolveSignal.Dispatch(unlockOrEvolveParams);
            }
        }

        /// <summary>
        /// Result handler for the unlock/evolve signal. A previous evoLevel of 0 opens the card
        /// info view flagged wasAwakened. Any other level shows the level-up popup, runs
        /// UnlockOrEvolvePopupClosed when it closes, and redisplays the details from the stored
        /// params.
        /// </summary>
        public void UnlockOrEvolveACardComplete(int prevEvoLevel, CardInfo trainedCard)
        {
            Debug.Log("UnlockOrEvolveACardComplete");
            if(prevEvoLevel == 0)
            {
                CardInfoViewParams cardInfoViewParams = new CardInfoViewParams();
                cardInfoViewParams.cardDefinitionID = trainedCard.cardID;
                cardInfoViewParams.wasAwakened = true;

                showCardInfoViewSignal.Dispatch(cardInfoViewParams);
            }
            else
            {
                showCardLevelUpPopupViewSignal.Dispatch(false, prevEvoLevel, trainedCard, UnlockOrEvolvePopupClosed);
                DisplayCardDetails();
            }

        }

        /// <summary>
        /// Resends the prioritised FTUE trigger once the level-up popup closes, judged against the
        /// card's equip and unlock state at that moment.
        /// </summary>
        public void UnlockOrEvolvePopupClosed()
        {
            Button firstSlotButton = cardDetailsPanelOrg.cardMainPanelOrg.GetFirstEquippableSlotButton();
            if (firstSlotButton != null)
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CardDetailsViewEntered_CanEquip);
            }
            else if (playerService.CanUnlockCard(currentCardDefinitionID) == true)
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CardDetailsViewEntered_CanUnlock);
            }
            else
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CardDetailsViewEntered);
            }
        }

        #endregion

        #region HUD NAV BACK BUTTON INTERFACE
        /// <summary>
        /// Turns the character renderer off, hides this view and returns true to the HUD
        /// back-button caller.
        /// </summary>
        public bool OnNavBackButtonTriggered()
        {
            // disabling character viewer
            CharacterRenderViewParams characterRenderViewParams = new CharacterRenderViewParams();
            characterRenderViewParams.enabled = false;
            showCharacterRenderViewSignal.Dispatch(characterRenderViewParams);
            this.Hide();

            return true;
        }
        #endregion


        #region UI Appearance



        /// <summary>
        /// A player data change refreshes the panel only while this view's GameObject is active; a
        /// hidden view is repopulated the next time it is displayed.
        /// </summary>
        public void OnPlayerModelUpdated()
        {
            if (gameObject.activeSelf == true)
            {
                RefreshView();
            }
        }

        #endregion

        #region FTUE METHODS

        /// <summary>
        /// Finds the RectTransform the FTUE step wants highlighted and passes the updated highlight
        /// to the callback. The unlock button counts only when the card can be unlocked, and the
        /// equipment button only when a slot is equippable. When neither applies, or the element is
        /// unknown, element stays null and the callback is never called, even though maskStyle may
        /// already be set.
        /// </summary>
        public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
        {
            RectTransform element = null;
            switch (highlight.highlightElement)
            {
                case FtueSequenceStepHighlight.HighlightElements.CardDetailsView_TrainButton:
                    {
                        element = cardDetailsPanelOrg.trainButton.GetComponent<RectTransform>();
                        highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                        break;
                    }

                case FtueSequenceStepHighlight.HighlightElements.CardDetailsView_UnlockableUnlockButton:
                    {
                        if (playerService.CanUnlockCard(currentCardDefinitionID) == true)
                        {
                            element = cardDetailsPanelOrg.shardButton.GetComponent<RectTransform>();
                        }
                        highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                        break;
                    }
                case FtueSequenceStepHighlight.HighlightElements.CardDetailsView_EquippableEquipmentButton:
                    {
                        Button firstSlotButton = cardDetailsPanelOrg.cardMainPanelOrg.GetFirstEquippableSlotButton();
                        if (firstSlotButton != null)
                        {
                            RectTransform equippableButton = cardDetailsPanelOrg.cardMainPanelOrg.GetFirstEquippableSlotButton().GetComponent<RectTransform>();
                            element = equippableButton;
                        }
                        highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                        break;
                    }
            }

            if (element != null)
            {
                highlight.element = element;

                callback(highlight);
            }

        }
        #endregion

        #region ONCLICK METHODS

        /// <summary>
        /// Same result as the HUD back path, hiding first and then turning off the character
        /// renderer. It is not blocked by the FTUE mandatory flow.
        /// </summary>
        public void OnDetailsBackButton()
        {
            Hide();

            // disabling character viewer
            CharacterRenderViewParams characterRenderViewParams = new CharacterRenderViewParams();
            characterRenderViewParams.enabled = false;
            showCharacterRenderViewSignal.Dispatch(characterRenderViewParams);
        }

        /// <summary>
        /// Ignored during the FTUE mandatory flow. With enough shards (e.g. 10 owned, 10 needed) it
        /// goes on to the gold-checked UnlockOrEvolveACard. With fewer (3 of 10) it opens the
        /// item-find view for this card's shard item with the full needed count of 10 and logs a
        /// telemetry event.
        /// </summary>
        public void OnShardButton()
        {
            if (ftueManagerService.IsInMandatoryFlowPhase() == true)
            {
                return;
            }

            int numShardsOwned = playerService.GetNumShardsForCard(currentCardDefinitionID);
            int neededNumShards = playerService.GetNumNeededShardsForCard(currentCardDefinitionID);

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);

            if (numShardsOwned >= neededNumShards)
            {
                UnlockOrEvolveACard();
            }
            else
            {
                // not enough shards to unlock, so show where to get shards
                string shardItemName = MonocleGameConstants.GetShardItemName(currentCardDefinitionID);
                ShowInventoryItemFindViewParams viewParams = new ShowInventoryItemFindViewParams(shardItemName, neededNumShards);
                showInventoryItemFindViewSignal.Dispatch(viewParams);

                telemetryService.LogLoadingEventStart("UINavigationEvent", "ShardFindButton");
            }

        }

        public void OnTrainButton()
        {
            // During the mandatory flow, training opens only when the train button is the
            // highlighted element, and the FTUE service is told it was pressed; any other press is
            // dropped.
            if (ftueManagerService.IsInMandatoryFlowPhase() == true)
            {
                FtueSequenceStepHighlight.HighlightElements highlighElement = ftueManagerService.GetHighlightedElement();
                if (highlighElement != FtueSequenceStepHighlight.HighlightElements.CardDetailsView_TrainButton)
                {
                    return;
                }
                else
                {
                    ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.CardDetailsView_TrainButton);
                }

            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);

            DisplayCardTraining(currentCardDefinitionID);
        }

        /// <summary>
        /// Opens the card info view for the current card without the wasAwakened flag; it is
        /// blocked during the mandatory flow.
        /// </summary>
        public void OnInfoButton()
        {
            if (ftueManagerService.IsInMandatoryFlowPhase() == true)
            {
                return;
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            CardInfoViewParams viewParams = new CardInfoViewParams();
            viewParams.cardDefinitionID = currentCardDefinitionID;
            showCardInfoViewSignal.Dispatch(viewParams);
        }

        // from character scrollview
        public void OnScrollCharButton(string charID)
        {
            // Selection callback from the scroll panel. Outside the mandatory flow, the chosen
            // card's index is written into the stored params before DisplayCardDetails, which
            // reloads the index from them.
            if (ftueManagerService.IsInMandatoryFlowPhase() == true)
            {
                return;
            }

            filteredCardListIndex = filteredCardList.IndexOf(charID);
            currentCardDetailsViewParams.currentListIndex = filteredCardListIndex;
            DisplayCardDetails();
        }

        #endregion
    }
}
