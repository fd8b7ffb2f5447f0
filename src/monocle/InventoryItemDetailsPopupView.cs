/*
 * Shows a popup with the details of one inventory item: its name, description, owned amount, and
 * either a card tile or an icon. Show picks one of four branches: an explicit card state, a card
 * item ID, a shard ID, or a plain item. The plain-item branch also fills a carousel with the owned
 * cards that need that item as equipment. Show stores the item ID, required amount and close
 * callback, which OnFindButton and OnCloseButton read later, so Show has to run before either
 * button handler.
 */
using strange.extensions.mediation.impl;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// A Strange IoC view. The [Inject] properties are filled by the injection binder, and the
    /// [SerializeField] references come from the scene or prefab.
    /// </summary>
    public class InventoryItemDetailsPopupView : View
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
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }
        [Inject]
        public ShowInventoryItemFindViewSignal<ShowInventoryItemFindViewParams> showInventoryItemFindViewSignal { get; set; }
        [Inject]
        public TelemetryService telemetryService { get; set; }


        [SerializeField]
        private TMP_Text itemNameLabel;
        [SerializeField]
        private Image itemImage;
        [SerializeField]
        private Image needsEquipmentBadge;
        [SerializeField]
        private CharacterCarouselItem characterCarouselItem;

        [SerializeField]
        private TMP_Text itemInventoryAmountLabel;
        [SerializeField]
        private TMP_Text itemDescLabel;

        [SerializeField]
        private Button findButton;

        [SerializeField]
        private CharacterCarouselItem characterCarouselItemPrefab;
        [SerializeField]
        private GameObject carouselContentParent;
        [SerializeField]
        private GameObject alsoNeededText;

        /// <summary>
        /// Set by Show and read by OnFindButton to open the find view for the same item.
        /// </summary>
        private string currentItemID;
        /// <summary>
        /// A value of zero or less hides the Find button in Show.
        /// </summary>
        private int currentRequiredAmount;
        /// <summary>
        /// Replaced on every Show, possibly with null. Only OnCloseButton invokes it.
        /// </summary>
        public System.Action onCloseCallback;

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

        public void Show(ShowInventoryItemDetailsParams showParams)
        {
            // During the mandatory FTUE phase the popup stays in its prior state, and the stored
            // item, amount and callback keep their earlier values.
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }

            currentItemID = showParams.itemId;
            currentRequiredAmount = showParams.requiredAmount;
            onCloseCallback = showParams.callbackOnClose;

            Debug.Log("InventoryItemDetailsPopupView:" + showParams.itemId);

            this.gameObject.SetActive(true);

            // For example, a required amount of 3 shows the Find button, while 0 hides it.
            findButton.gameObject.SetActive(currentRequiredAmount > 0);


            // clean out current carousel cards
            for (int i = 0; i < carouselContentParent.transform.childCount; i++)
            {
                // Unity defers Destroy until the end of the frame, so childCount does not shrink
                // while the loop runs and each index stays valid. Cards added later in this call
                // sit after the old children, which disappear at the end of the frame.
                GameObject.Destroy(carouselContentParent.transform.GetChild(i).gameObject);                
            }

            // An explicit card state takes precedence, even when the item ID names a card or a
            // shard.
            if (showParams.cardStateInfo != null)
            {
                // for cardStateInfo
                string cardId = showParams.cardStateInfo.cardDefinitionID;
                CardDefinitionInfo cardDefInfo = cardDefinitionService.GetCardDefinition(cardId);

                itemNameLabel.text = LocalizationManager.GetInstance().GetString(cardDefInfo.GetLocKeyForName());
                itemDescLabel.text = LocalizationManager.GetInstance().GetString(cardDefInfo.GetLocKeyForShortDescription());
                // Card entries show no owned amount, so the label is cleared rather than left with
                // an earlier item's text.
                itemInventoryAmountLabel.text = string.Empty;

                characterCarouselItem.gameObject.SetActive(true);
                itemImage.gameObject.SetActive(false);
                alsoNeededText.SetActive(false);


                // Passes the player's actual card state so the tile reflects that owned card.
                characterCarouselItem.SetCardStateInfo(
                        assetsMgtService,
                        cardRulesService,
                        equipmentRulesService,
                        cardDefInfo,
                        showParams.cardStateInfo,
                        0,
                        false,
                        true,
                        false
                    );

            }
            else if (MonocleGameConstants.ItemIsCard(currentItemID))
            {
                // for cardItem
                string cardId = MonocleGameConstants.GetCardIdFromCardItemName(currentItemID);
                CardDefinitionInfo cardDefInfo = cardDefinitionService.GetCardDefinition(cardId);

                itemNameLabel.text = LocalizationManager.GetInstance().GetString(cardDefInfo.GetLocKeyForName());
                itemDescLabel.text = LocalizationManager.GetInstance().GetString(cardDefInfo.GetLocKeyForShortDescription());
                itemInventoryAmountLabel.text = string.Empty;

                characterCarouselItem.gameObject.SetActive(true);
                itemImage.gameObject.SetActive(false);
                alsoNeededText.SetActive(false);


                // With no card state, the tile is built from the definition alone.
                characterCarouselItem.SetCardStateInfo(
                        assetsMgtService,
                        cardRulesService,
                        equipmentRulesService,
                        cardDefInfo,
                        null,
                        0,
                        false,
                        true,
                        false
                    );
            }
            else if (MonocleGameConstants.ItemIsShard(currentItemID))
            {
                // for cardShard
                string cardId = MonocleGameConstants.GetCardIdFromShardItemName(currentItemID);
                // The shard ID maps to its card, so the name, description and tile are the card's
                // own.
                CardDefinitionInfo cardDefInfo = cardDefinitionService.GetCardDefinition(cardId);

                itemNameLabel.text = LocalizationManager.GetInstance().GetString(cardDefInfo.GetLocKeyForName());
                itemDescLabel.text = LocalizationManager.GetInstance().GetString(cardDefInfo.GetLocKeyForShortDescription());
                // The count comes from the player's shards for that card, not from a generic item
                // amount.
                itemInventoryAmountLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemDetails.YouOwn") + " " + MonocleGameConstants.FormatLargeNumber(playerService.GetNumShardsForCard(cardId));;

                characterCarouselItem.gameObject.SetActive(true);
                itemImage.gameObject.SetActive(false);
                alsoNeededText.SetActive(false);


                // The only difference from the card-item branch is the first boolean, which is
                // true here.
                characterCarouselItem.SetCardStateInfo(
                        assetsMgtService,
                        cardRulesService,
                        equipmentRulesService,
                        cardDefInfo,
                        null, // no card state info
                        0,
                        true,
                        true,
                        false
                    );
            }
            else
            {
                MonocleAssetInfo assetInfo = null;
                // The lookup also fills assetInfo through an out parameter, but only the sprite is
                // used.
                Sprite sprite = assetsMgtService.GetIcon(currentItemID, out assetInfo);
                // If no icon is found, itemImage keeps whatever sprite an earlier Show left on it.
                if (sprite != null)
                {
                    itemImage.sprite = sprite;
                }

                // The localization keys are built as a fixed prefix plus the raw item ID, so each
                // plain item needs both a name key and a description key.
                itemNameLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + currentItemID);
                itemDescLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem_Desc." + currentItemID);
                itemInventoryAmountLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItemDetails.YouOwn") + " " + MonocleGameConstants.FormatLargeNumber(playerService.GetAmount(currentItemID));

                // The badge reference is optional, and the null check lets the view work without
                // one assigned.
                if (needsEquipmentBadge != null)
                {
                    needsEquipmentBadge.gameObject.SetActive(playerService.DoesPlayerNeedEquipment(currentItemID));
                }
                characterCarouselItem.gameObject.SetActive(false);
                itemImage.gameObject.SetActive(true);


                // return owned cards that currently need the item passed in
                List<CardStateInfo> ownedNeedingCards = playerService.GetCardListThatNeedEquipment(currentItemID);

                // The heading appears only when at least one owned card needs the item. A null or
                // empty list hides it and adds no cards.
                alsoNeededText.SetActive(ownedNeedingCards != null && ownedNeedingCards.Count > 0);

                if (ownedNeedingCards != null)
                {
                    foreach (CardStateInfo csInfo in ownedNeedingCards)
                    {
                        // Each card gets a fresh carousel entry under the content parent, which
                        // was scheduled for clearing above.
                        CharacterCarouselItem newItem = GameObject.Instantiate<CharacterCarouselItem>(characterCarouselItemPrefab, carouselContentParent.transform);

                        // Forces unit scale on the new entry, whatever scale the prefab stored.
                        newItem.transform.localScale = Vector3.one;
                        


                        // These entries pass false as the second boolean, where the main tile in
                        // the card branches passes true.
                        newItem.SetCardStateInfo(
                                assetsMgtService,
                                cardRulesService,
                                equipmentRulesService,
                                csInfo.cardDefinitionInfo,
                                csInfo,
                                0,
                                false,
                                false,
                                false
                            );
                    }
                }
            }

            // Sent only after a completed Show. The early return for the mandatory phase skips it.
            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
        }



        /// <summary>
        /// Only deactivates the popup. Close callbacks are handled by OnCloseButton, so
        /// OnFindButton hides the popup without invoking onCloseCallback.
        /// </summary>
        public void Hide()
        {
            this.gameObject.SetActive(false);            
        }

        /// <summary>
        /// Plays the UI close sound, hides the popup, then invokes the stored callback if one was
        /// given.
        /// </summary>
        public void OnCloseButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
            Hide();
            if(onCloseCallback != null)
            {
                onCloseCallback();
            }
        }

        public void OnFindButton()
        {
            Hide();

            // Uses the ID and amount saved by the last Show that got past the mandatory-phase
            // check.
            var viewparams = new ShowInventoryItemFindViewParams(currentItemID, currentRequiredAmount);
            showInventoryItemFindViewSignal.Dispatch(viewparams);
            // Logs the start of a UI navigation loading event for the find view opened by this
            // button.
            telemetryService.LogLoadingEventStart("UINavigationEvent", "InventoryItemDetailsFindButton");
        }

        public void OnPlayerModelUpdated()
        {
        }

    }
}
