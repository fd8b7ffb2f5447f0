/*
 * Drives the card training screen: a carousel of the player's cards beside a training panel for
 * the selected card. Show stores the card ID and the completion callback, builds the carousel from
 * the player's card list, fills the panel and star display, and sends an FTUE trigger. Scrolling
 * the carousel to a different card refills the panel. The panel's OnUseTrainingItems hook calls
 * UseTrainingItemsOnCard, which builds TrainACardParams and dispatches the train signal.
 * TrainACardComplete then shows the level-up popup, refreshes both views and reports cardID
 * through the completion callback. cardID and the two cached params objects are state shared by
 * all of these steps.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server;
namespace jalvabex.prirovex.monocle
{
    public class TrainingView : View, IGameComponent<TrainingViewParams>, HideableGameComponent
    {
        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; } 

        [Inject]
        public PlayerService playerService { get; set; } 

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; } 

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService {get; set;}

        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; } 

        [Inject]
        public TrainACardSignal<TrainACardParams> trainACardSignal {get; set;}

        [Inject] 
        public ShowCardLevelUpPopupViewSignal<bool, int, CardInfo, System.Action> showCardLevelUpPopupViewSignal {get; set;}

        [Inject]
        public FtueManagerService ftueManagerService {get; set;}

        #region Members
        [SerializeField]
        CharcterScrollPanelOrg availableSelectionOrg;

        [SerializeField]
        CardTrainingPanelOrg cardTrainingPanelOrg;

        [SerializeField]
        CollectionCardStarOrg collectionCardStarOrg;


        /// <summary>
        /// Holds the card definition IDs from the player's card list, plus the current card
        /// appended at the end if the player does not own it.
        /// </summary>
        protected List<string> filteredCardList;  
        protected int currentListIndex;
        /// <summary>
        /// The currently selected card. Show and OnScrollCharCallback set it, and training, refresh
        /// and back navigation all act on it.
        /// </summary>
        protected string cardID;

        /// <summary>
        /// Taken from TrainingViewParams and called with cardID on back navigation and after each
        /// completed training.
        /// </summary>
        protected System.Action<string> cardTrainingCompleteCallback;

        private CharcterScrollPanelOrgParams _characterScrollPanelOrgParams;
        private CardTrainingPanelOrgParams _CardTrainingPanelOrgParams;
        #endregion

        #region Getters/Setters
        /// <summary>
        /// Creates the params object once, then reassigns the services and the scroll callback on
        /// every call, so the cached object always carries the current injected values.
        /// onlyBadgeForTraining is forced to true.
        /// </summary>
        public CharcterScrollPanelOrgParams GetAvailableSelectionParams()
        {
            if (_characterScrollPanelOrgParams == null) 
            {
                _characterScrollPanelOrgParams = new CharcterScrollPanelOrgParams();
            }

            _characterScrollPanelOrgParams.assetsMgtService = this.assetsMgtService;
            _characterScrollPanelOrgParams.playerService = this.playerService;
            _characterScrollPanelOrgParams.cardDefinitionService = this.cardDefinitionService;
            _characterScrollPanelOrgParams.cardRulesService = this.cardRulesService;
            _characterScrollPanelOrgParams.ftueManagerService = this.ftueManagerService;
            _characterScrollPanelOrgParams.equipmentRulesService = this.equipmentRulesService;
            _characterScrollPanelOrgParams.onScrollCharCallback = this.OnScrollCharCallback;
            _characterScrollPanelOrgParams.onlyBadgeForTraining = true;

            return _characterScrollPanelOrgParams;
        }

        /// <summary>
        /// Follows the same lazy-create-then-refresh pattern. Wiring OnUseTrainingItems here is how
        /// a training request from the panel reaches UseTrainingItemsOnCard.
        /// </summary>
        private CardTrainingPanelOrgParams GetCardTrainingPanelOrgParams()
        {
            if (_CardTrainingPanelOrgParams == null) 
            {
                _CardTrainingPanelOrgParams = new CardTrainingPanelOrgParams();
            }
            
            _CardTrainingPanelOrgParams.assetsMgtService = this.assetsMgtService;
            _CardTrainingPanelOrgParams.cardDefinitionService = this.cardDefinitionService;
            _CardTrainingPanelOrgParams.cardRulesService = this.cardRulesService;
            _CardTrainingPanelOrgParams.ftueManagerService = this.ftueManagerService;
            _CardTrainingPanelOrgParams.playerService = this.playerService;
            _CardTrainingPanelOrgParams.showPopup1Signal = this.showPopup1Signal;
            _CardTrainingPanelOrgParams.OnUseTrainingItems = this.UseTrainingItemsOnCard;

            return _CardTrainingPanelOrgParams;
        }

        #endregion
        #region IGameComponent implementation

        protected override void Awake()
        {
            base.Awake();
        }

        void Update()
        {
        }

        // required from IGameComponent
        public virtual void Init()
        {
        }

        /// <summary>
        /// Content is filled before the GameObject is activated, and the TrainViewEntered trigger
        /// is sent only after that.
        /// </summary>
        public void Show(TrainingViewParams signalParams)
        {
            TrainingViewParams p = signalParams;
            ShowSelectedCard(p);

            gameObject.SetActive(true);

            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.TrainViewEntered);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        #endregion
        #region Helper Functions
        private void ShowSelectedCard(TrainingViewParams p)
        {
            this.cardID = p.cardID;
            this.cardTrainingCompleteCallback = p.OnCardTrainingComplete;
            PopulateCarousel();
            PopulateTrainingPanel(this.cardID);
        }

        protected void PopulateCarousel()
        {
            // With an empty cardID the carousel is left unpopulated, but ShowSelectedCard still
            // goes on to call PopulateTrainingPanel.
            if( string.IsNullOrEmpty(this.cardID) )
            {
                Debug.LogError("TrainingView.ShowSelectedCard cardID empty or null!");
                return;
            }

            // A new list is built on every call, so a refresh after training picks up any change
            // in the player's cards.
            this.filteredCardList = new List<string>();            
            for (int i = 0; i < playerService.GetCardList().Count; i++ )
            {
				filteredCardList.Add (this.playerService.GetCardList () [i].cardDefinitionID);
                Debug.Log("Carousel refresh " + this.playerService.GetCardList () [i].cardDefinitionID);
            }			
            // For example, with player cards [A, B, C] and cardID "D", IndexOf returns -1, so "D"
            // is appended, giving [A, B, C, D] with index 3. With cardID "B" the index is 1 and
            // nothing is appended.
            this.currentListIndex = this.filteredCardList.IndexOf(this.cardID);
            if (this.currentListIndex < 0)
            {
                filteredCardList.Add(this.cardID);
                this.currentListIndex = filteredCardList.Count - 1;
            }
            // filteredCardList must be set here because GetAvailableSelectionParams does not
            // assign it.
            CharcterScrollPanelOrgParams orgParams = GetAvailableSelectionParams();
            orgParams.filteredCardList = this.filteredCardList;
            availableSelectionOrg.Populate(orgParams);

        }

        protected void PopulateTrainingPanel(string c)
        {
            CardTrainingPanelOrgParams orgParams = GetCardTrainingPanelOrgParams();
            orgParams.cardID = c;
            cardTrainingPanelOrg.Populate(orgParams);
            // The star display takes the evoLevel from the player's state for this card, with
            // false as the second argument.
            collectionCardStarOrg.SetEvoLevel(this.playerService.GetCardStateInfo(c).evoLevel, false);

        }
        #endregion
        #region Nav Back Button
        /// <summary>
        /// Reports the current card through the completion callback, hides the view and returns
        /// true.
        /// </summary>
        public bool OnNavBackButtonTriggered()
        {
            this.cardTrainingCompleteCallback(this.cardID);
            this.Hide();
            return true;
        }
        #endregion

        #region Player Service Signals Subscriptions
        public void OnPlayerModelUpdated()
        {
        }
        #endregion

        public void FtueNeedsHighlightElement( FtueSequenceStepHighlight highlight, System.Action<FtueSequenceStepHighlight> callback )
        {
			RectTransform element = null;

            // The element is cleared first. Only the auto-assign and train buttons are matched,
            // each with a rectangular mask. For any other value the callback is never called and
            // the element stays null.
            highlight.element = null;
            switch( highlight.highlightElement )
            {
                case FtueSequenceStepHighlight.HighlightElements.TrainView_AutoAssignButton:
                    element = cardTrainingPanelOrg.assignAllButton.GetComponent<RectTransform>();
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                    break;
                case FtueSequenceStepHighlight.HighlightElements.TrainView_TrainButton:
                    element = cardTrainingPanelOrg.trainButton.GetComponent<RectTransform>();
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                    break;
            }

            if( element != null )
            {
                highlight.element = element;
                callback( highlight );
            }
        }

        public void OnScrollCharCallback( string charName)
        {
            // The panel is refilled only when the selection actually changes, so scrolling onto
            // the same card does nothing.
            if (cardID != charName)
            {
                cardID = charName;
                PopulateTrainingPanel(charName);
            }
        }

        public void UseTrainingItemsOnCard(List<TrainingItemOrg> assignedTrainingItemsByTier, int goldUsed)
        {
            Debug.Log("Before " + playerService.GetCardStateInfo(cardID).ToString());
            // Send request
            TrainACardParams trainParams = new TrainACardParams();
            trainParams.cardDefinitionID = cardID;
            trainParams.trainingItemsToApply = new Dictionary<string, int>();
            trainParams.goldUsed = goldUsed;
            trainParams.callback = TrainACardComplete;
            // Each tier becomes one dictionary entry named by GetTrainingItemName. For example,
            // tier 0 with amount 3 and tier 1 with amount 2 give two entries, 3 and 2. Two items
            // that map to the same name make Dictionary.Add throw an ArgumentException.
            foreach (TrainingItemOrg org in assignedTrainingItemsByTier)
            {
                string trainingItemName = MonocleGameConstants.GetTrainingItemName(org.tierIndex);
                trainParams.trainingItemsToApply.Add(trainingItemName, org.amount);
            }
            // The result comes back asynchronously through trainParams.callback, which is
            // TrainACardComplete.
            trainACardSignal.Dispatch(trainParams);
		}

        public void TrainACardComplete(int prevLevel, CardInfo trainedCard)
        {
            ftueManagerService.SendTriggerForFtue( FtueSequenceData.TriggerNames.TrainViewCardTrained );

            Debug.Log("TrainACardComplete");
            Debug.Log("After " + playerService.GetCardStateInfo(cardID).ToString());

            // TrainResultsPopupClosed is passed so it runs when the level-up popup closes. The
            // refresh and the completion callback below run right after the dispatch, without
            // waiting for that close.
            showCardLevelUpPopupViewSignal.Dispatch(true, prevLevel, trainedCard, TrainResultsPopupClosed);
            // Update view
            PopulateCarousel();
            PopulateTrainingPanel(cardID);
            cardTrainingCompleteCallback(cardID); 
        }
        
        public void TrainResultsPopupClosed()
        {
            // Sends TrainViewEntered again once the results popup closes, the same trigger Show
            // sends on entry.
            ftueManagerService.SendTriggerForFtue( FtueSequenceData.TriggerNames.TrainViewEntered );
        }
    }
}
