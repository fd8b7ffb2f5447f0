/*
 * Shows the player's card collection as a scrolling grid of pooled rows, each holding
 * CollectionRowItemOrg.itemCount card slots. Init creates enough rows for a quarter of all card
 * definitions, then calls Refresh. Refresh gets the player's sorted, tag-filtered card list,
 * reverses it if needed, fills the rows slot by slot, clears leftover slots and returns surplus
 * rows to the pool. usedCardIds records the display order, so the details view gets the same list
 * plus the tapped card's position. Most handlers do nothing during a mandatory FTUE phase, and
 * several send FTUE triggers after Refresh so the built cards can be highlighted.
 */
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class CollectionView : strange.extensions.mediation.impl.View, IGameComponent<NoParams>, HideableGameComponent
    {
        [Inject] public MonocleAssetsManagementService assetsMgtService { get; set; }
        [Inject] public PlayerService playerService { get; set; }
        [Inject] public CardRulesService cardRulesService { get; set; }
        [Inject] public TagRulesService tagRulesService { get; set; }
        [Inject] public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject] public CardDefinitionService cardDefinitionService { get; set; }
        [Inject] public ShowCardDetailsViewSignal<CardDetailsViewParams> showCardDetailsViewSignal { get; set; }
        [Inject] public ShowHudNavBackButtonSignal<bool, string> showHudNavBackButtonSignal { get; set; }
        [Inject] public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }
        [Inject] public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }
        [Inject] public HomeButtonTriggeredSignal homeButtonTriggered { get; set; }
        [Inject] public FtueManagerService ftueManagerService { get; set; }

        public ScrollRect scrollRect;
        public GameObject contentParent;
        public Transform filterButtonContentParent;
        public RectTransform contentParentRectTransform;
        public CollectionRowItemOrg collectionRowItemPrefab;
        public CollectionHUDOrg collectionHudOrg;
        public Image defaultFilter;
        public Image reverseFilter;
        public TMP_Text noCharactersLabel;
        public ButtonBadgeOrg homeButtonBadge;

        /// <summary>
        /// Pool that rows are popped from when more are needed and pushed back to when Refresh has
        /// too many.
        /// </summary>
        protected GameObjectPool collectionRowItemPool;

        [SerializeField] private CollectionTagSelectPanel collectionTagSelectPanel;
        [SerializeField] private CollectionFilteredTagButton collectionFilteredTagButtonPrefab;

        /// <summary>
        /// Active tag filters passed to GetSortedCardsList; OnFiltersSelected replaces it with the
        /// caller's list and filter buttons remove entries from it.
        /// </summary>
        public List<string> filteredTagsList = new List<string>();

        /// <summary>
        /// Card IDs in the order they were last laid out; Refresh clears and refills it, and
        /// ShowCardDetails reads it.
        /// </summary>
        private List<string> usedCardIds = new List<string>();
        /// <summary>
        /// One removable filter button per active tag, keyed by tag, so a tag never gets two
        /// buttons.
        /// </summary>
        private Dictionary<string, CollectionFilteredTagButton> usedFilterButtons = new Dictionary<string, CollectionFilteredTagButton>();

        /// <summary>
        /// Rows in use, in sibling order; card index i sits in row i / itemCount, slot i %
        /// itemCount.
        /// </summary>
        private List<CollectionRowItemOrg> collectionRows = new List<CollectionRowItemOrg>();
        /// <summary>
        /// Flipped by OnReverseSortButton and applied in Refresh by reversing the sorted list.
        /// </summary>
        private bool sortIsReversed;

        public virtual void Init()
        {
            //initialize pools
            float count = cardRulesService.cardDefinitionService.GetCardDefinitions().Count / 4f;
            // Ceiling of definitions / 4, e.g. 10 definitions give 2.5 and so 3 rows; Refresh adds
            // or removes rows later to match the cards actually shown.
            int roundedCount = (int) Math.Ceiling(count);

            collectionRows.Clear();
            // The pool is pre-filled with roundedCount rows under contentParent, and the loop then
            // pops them all into collectionRows.
            collectionRowItemPool = new GameObjectPool(collectionRowItemPrefab.gameObject, roundedCount, contentParent.transform);
            for (int i = 0; i < roundedCount; i++)
            {
                CollectionRowItemOrg rowItem = collectionRowItemPool.Pop<CollectionRowItemOrg>(true);
                rowItem.transform.localScale = Vector3.one;
                // Moving each row to the end keeps the on-screen order the same as the list order
                // that AddCardToCollectionView indexes into.
                rowItem.transform.SetAsLastSibling();
                rowItem.Initialize(this);
                collectionRows.Add(rowItem);
            }

            Refresh();
        }

        public void Show(NoParams ignored)
        {
            gameObject.SetActive(true);

            // Refresh runs first so the rows hold current data before the scroll position and HUD
            // are set.
            Refresh();

            // A normalized vertical position of 1 scrolls the list to the top each time the view
            // opens.
            scrollRect.verticalNormalizedPosition = 1.0f;

            showHudNavBackButtonSignal.Dispatch(true, "Collection");

            collectionTagSelectPanel.Hide();

            homeButtonBadge.SetValue(playerService.GetHomeButtonBadgeValue(), true);

            //FTUE - this must be after calling refresh so Cards have been built.
            this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CollectionViewEntered);

        }

        /// <summary>
        /// Back navigation for this view only hides it and always reports that it was handled.
        /// </summary>
        public bool OnNavBackButtonTriggered()
        {
            Hide();
            return true;
        }
        
        public void OnNavBackButton()
        {
            // The back button does nothing while the FTUE is in a mandatory phase.
            if (this.ftueManagerService.IsInMandatoryFlowPhase()) {
                return;
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
            navBackButtonTriggered.Dispatch(true);
        }

        public void OnNavHomeButton()
        {
            // During a mandatory FTUE phase the home button works only when it is the element the
            // FTUE is highlighting.
            if (this.ftueManagerService.IsInMandatoryFlowPhase())
            {
                var highlight = this.ftueManagerService.GetHighlightedElement();
                if (highlight != FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton) {
                    return;
                }
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
            homeButtonTriggered.Dispatch();
        }

        public void OnNavStoreButton()
        {
            if (this.ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }
            
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            // OnStoreClosed is the close callback, so closing the store re-shows and refreshes
            // this view.
            var storeViewParams = new StoreViewParams(true, OnStoreClosed, string.Empty);

            showStoreSignal.Dispatch(storeViewParams);
        }

        public void OnFiltersButton()
        {
            if (this.ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }
            
            // The panel gets every valid tag, the current selection and OnFiltersSelected as the
            // callback for the user's choice.
            collectionTagSelectPanel.Show(tagRulesService.GetValidTagsList(), filteredTagsList, OnFiltersSelected);

            //send complete/reset event
            this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
            
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
        }

        /// <summary>
        /// Makes the filter buttons match the new selection: removes buttons for tags no longer
        /// selected, adds buttons for new tags, then refreshes.
        /// </summary>
        public void OnFiltersSelected(List<string> selectedFilters)
        {
            // Removals are collected first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            List<string> removeList = new List<string>();
            foreach (KeyValuePair<string, CollectionFilteredTagButton> usedPair in usedFilterButtons)
            {
                if (!selectedFilters.Contains(usedPair.Key))
                {
                    removeList.Add(usedPair.Key);
                }
            }

            foreach (string tag in removeList)
            {
                var button = usedFilterButtons[tag];
                Destroy(button.gameObject);
                usedFilterButtons.Remove(tag);
            }

            foreach (string tag in selectedFilters)
            {
                if (!usedFilterButtons.ContainsKey(tag))
                {
                    // Buttons are instantiated and destroyed directly rather than pooled.
                    var newButton = Instantiate(collectionFilteredTagButtonPrefab, filterButtonContentParent);
                    newButton.currentTag = tag;
                    // The label is looked up with the key "kLang_Tag." plus the tag.
                    newButton.textLabel.text = LocalizationManager.GetInstance().GetString("kLang_Tag." + tag);
                    // newButton is declared inside the loop, so each lambda captures its own
                    // button and removes only that button's tag.
                    newButton.button.onClick.AddListener(() => { OnCollectionFilterButton(newButton); });
                    usedFilterButtons.Add(tag, newButton);
                }
            }

            // Keeps the selected list itself as the active filter; Refresh below reads it.
            filteredTagsList = selectedFilters;
        
            Refresh();
            
            //FTUE
            this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CollectionViewEntered);
        }

        /// <summary>
        /// Removes one tag's filter: drops it from both the list and the dictionary, destroys its
        /// button, then rebuilds the grid.
        /// </summary>
        public void OnCollectionFilterButton(CollectionFilteredTagButton button)
        {
            if (this.ftueManagerService.IsInMandatoryFlowPhase()) {
                return;
            }
            
            filteredTagsList.Remove(button.currentTag);
            usedFilterButtons.Remove(button.currentTag);
            Destroy(button.gameObject);
            Refresh();
            
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            //FTUE
            this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CollectionViewEntered);
        }

        #region Store callback

        public void OnStoreClosed()
        {
            // Show takes no data, so null is passed; it refreshes the grid and re-sends the FTUE
            // entry trigger.
            this.Show(null);
        }

        #endregion

        #region Player Model Update

        public void OnPlayerModelUpdated()
        {
            // Updates are ignored while hidden, because Show refreshes anyway when the view opens.
            if (this.gameObject.activeSelf)
            {
                Refresh();
            }
        }

        #endregion

        #region Ftue Implementation

        /// <summary>
        /// Finds the first card in display order that meets the requested highlight, fills
        /// highlight with its RectTransform and a rectangular mask, and calls callback. If the view
        /// is inactive or no card matches, callback is never called.
        /// </summary>
        public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
        {
            if (!this.gameObject.activeSelf) {
                return;
            }
            
            RectTransform rectTransform = null;
            switch (highlight.highlightElement)
            {
                case FtueSequenceStepHighlight.HighlightElements.CollectionView_HeroButton:
                {
                    //search rows for the first owned card that can be trained
                    foreach(var cr in this.collectionRows)
                    {
                        foreach (var ci in cr.collectionItemsList)
                        {
                            // An empty ID marks a cleared slot in a partly filled row.
                            var cardDefinitionID = ci.currentCardDefinitionID;
                            if (string.IsNullOrEmpty(cardDefinitionID)) {
                                continue;
                            }

                            // The card must be owned and trainable; the first card that passes
                            // both checks is highlighted.
                            if (!playerService.PlayerHasCard(cardDefinitionID)) {
                                continue;
                            }

                            if (!playerService.CanTrainCard(cardDefinitionID)) {
                                continue;
                            }

                            rectTransform = ci.GetComponent<RectTransform>();
                            highlight.element = rectTransform;
                            highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                            callback(highlight);
                            return;
                        }
                    }
                }
                    break;

                case FtueSequenceStepHighlight.HighlightElements.CollectionView_AnyEquippableHeroButton:
                {
                    //search rows for the first owned card with equippable items
                    foreach(var cr in this.collectionRows)
                    {
                        foreach (var ci in cr.collectionItemsList)
                        {
                            var cardDefinitionID = ci.currentCardDefinitionID;
                            if (string.IsNullOrEmpty(cardDefinitionID)) {
                                continue;
                            }

                            if (!playerService.PlayerHasCard(cardDefinitionID)) {
                                continue;
                            }

                            // The card must be owned and have at least one equippable item; a
                            // count of zero or less skips it.
                            int numItems = playerService.GetNumEquippableItemsForCard(cardDefinitionID);
                            if (numItems <= 0) {
                                continue;
                            }

                            rectTransform = ci.GetComponent<RectTransform>();
                            highlight.element = rectTransform;
                            highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                            callback(highlight);
                            return;
                        }
                    }
                }
                    break;

                case FtueSequenceStepHighlight.HighlightElements.CollectionView_AnyUnlockableHeroButton:
                {
                    //search rows for the first unlockable card
                    foreach(var cr in this.collectionRows)
                    {
                        foreach (var ci in cr.collectionItemsList)
                        {
                            var cardDefinitionID = ci.currentCardDefinitionID;
                            if (string.IsNullOrEmpty(cardDefinitionID)) {
                                continue;
                            }

                            // Only unlockability is checked here, without the ownership check the
                            // other two cases use.
                            if (!playerService.CanUnlockCard(cardDefinitionID)) {
                                continue;
                            }

                            rectTransform = ci.GetComponent<RectTransform>();
                            highlight.element = rectTransform;
                            highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                            callback(highlight);
                            return;
                        }
                    }
                }
                    break;
            }
            
        }
        #endregion

        /// <summary>
        /// Sends the full displayed ID list and the tapped card's position, so the details view can
        /// page through the same filtered order. For example, with usedCardIds [a, b, c], tapping b
        /// gives index 1. If the ID is not in the list, currentListIndex keeps whatever value the
        /// new params object had.
        /// </summary>
        public void ShowCardDetails(string cardDefinitionID)
        {
            CardDetailsViewParams cardDetailsViewParams = new CardDetailsViewParams();
            for (int i = 0; i < usedCardIds.Count; i++)
            {
                cardDetailsViewParams.filteredCardList.Add(usedCardIds[i]);
                if (usedCardIds[i].Equals(cardDefinitionID))
                {
                    cardDetailsViewParams.currentListIndex = i;
                }
            }

            showCardDetailsViewSignal.Dispatch(cardDetailsViewParams);
        }

        public void Refresh()
        {
            // The list is sorted and filtered by the active tags using the AND filtering option,
            // and it is reversed in place when the sort is flipped.
            var cardList = playerService.GetSortedCardsList(filteredTagsList, MonocleGameConstants.FILTERING_OPTIONS.AND);
            if (sortIsReversed)
            {
                cardList.Reverse();
            }

            // Ceiling division. For example, with 4 slots per row, 9 cards give 9 / 4 = 2 plus a
            // remainder of 1, so 3 rows.
            int numRows = cardList.Count / CollectionRowItemOrg.itemCount;
            if (cardList.Count % CollectionRowItemOrg.itemCount > 0)
            {
                numRows++;
            }

            for (int i = 0; i < numRows; i++)
            {
                // Rows are only added here; surplus rows are trimmed at the end, after the slots
                // are filled and cleared.
                if (i >= collectionRows.Count)
                {
                    //add new row
                    CollectionRowItemOrg rowItem = collectionRowItemPool.Pop<CollectionRowItemOrg>(true);
                    rowItem.transform.localScale = Vector3.one;
                    rowItem.transform.SetAsLastSibling();
                    rowItem.Initialize(this);
                    collectionRows.Add(rowItem);
                }
            }
            
            // Cleared before the fill loop so that AddCardToCollectionView rebuilds it in the same
            // order as cardList.
            usedCardIds.Clear();
            for (int i = 0; i < cardList.Count; i++)
            {
                AddCardToCollectionView(i, cardList[i], playerService.GetCardStateInfo(cardList[i].cardDefinitionID));
            }

            //clear out all unused items in current list
            ClearUnusedItems(cardList.Count);
            
            collectionHudOrg.Populate(playerService);

            // The empty-collection label shows only when no cards match the current filters.
            noCharactersLabel.gameObject.SetActive(cardList.Count == 0);
            
            
            //queue unused rows for reuse later 
            if (numRows < collectionRows.Count)
            {
                for (int i = numRows; i < collectionRows.Count; i++)
                {
                    collectionRowItemPool.Push<CollectionRowItemOrg>(collectionRows[i]);
                }
                collectionRows.RemoveRange(numRows, (collectionRows.Count - numRows));
            }
        }

        /// <summary>
        /// Records the ID for ShowCardDetails, then writes into row collectionIndex / itemCount at
        /// slot collectionIndex % itemCount. That row must already exist, which Refresh ensures by
        /// creating rows before filling.
        /// </summary>
        public void AddCardToCollectionView(int collectionIndex, CardDefinitionInfo cdi, CardStateInfo csi)
        {
            usedCardIds.Add(cdi.cardDefinitionID);
            
            int groupIndex = collectionIndex / CollectionRowItemOrg.itemCount;
            int rowIndex = collectionIndex % CollectionRowItemOrg.itemCount;
            
            collectionRows[groupIndex].SetItemDetails(rowIndex, cdi, csi);
        }

        /// <summary>
        /// Takes the number of cards shown and tells the row holding the next free index to clear
        /// its slots from there on; if that row does not exist, nothing is cleared.
        /// </summary>
        public void ClearUnusedItems(int collectionIndex)
        {
            int groupIndex = collectionIndex / CollectionRowItemOrg.itemCount;
            int rowIndex = collectionIndex % CollectionRowItemOrg.itemCount;
            if (groupIndex < collectionRows.Count)
            {
                collectionRows[groupIndex].ClearUnusedItems(rowIndex);
            }
        }

        #region BUTTON CLICK HANDLERS

        public void OnCardButton(string cardDefinitionID)
        {
            // During a mandatory FTUE phase only owned cards respond, and a tap counts as
            // triggering the hero button highlight.
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                if (!playerService.PlayerHasCard(cardDefinitionID)) {
                    return;
                }

                ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.CollectionView_HeroButton);
            }
            
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
            ShowCardDetails(cardDefinitionID);
        }

        #endregion

        public void OnReverseSortButton()
        {
            if (this.ftueManagerService.IsInMandatoryFlowPhase()) {
                return;
            }

            // Shows the indicator image that matches the sort direction; either image may be
            // unassigned, which is why each is null-checked.
            sortIsReversed = !sortIsReversed;
            if (defaultFilter != null)
            {
                defaultFilter.gameObject.SetActive(!sortIsReversed);
            }

            if (reverseFilter != null)
            {
                reverseFilter.gameObject.SetActive(sortIsReversed);
            }
            
            Refresh();
            
            //FTUE
            this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CollectionViewEntered);
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
        }
        
        public void OnStoreButton()
        {
            if (this.ftueManagerService.IsInMandatoryFlowPhase()) {
                return;
            }
            
            // Unlike OnNavStoreButton, no close callback is passed, so closing this store does not
            // re-show this view.
            var storeViewParams = new StoreViewParams(true, null, string.Empty);

            showStoreSignal.Dispatch(storeViewParams);
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
        }

        public void Hide()
        {
            // Only deactivates the GameObject; rows, filters and the sort direction are kept for
            // the next Show.
            this.gameObject.SetActive(false);
        }
    }

}
