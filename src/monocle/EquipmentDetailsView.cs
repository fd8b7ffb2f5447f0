/*
 * Shows the details of one equipment item for one slot of a character, through a crafting panel,
 * and lets the player craft and equip it or go find it. Show clears any previous FTUE callback,
 * resolves the equipment definition from the parameters, populates the panel and then sends an
 * FTUE trigger. FtueNeedsHighlightElement can register a callback. While that callback is set,
 * Update reports every frame whichever button, equip or craft, currently applies. The character,
 * slot and definition fields are set in DisplayEquipmentDetails, and Update, CanEquip and
 * OnCraftButton read them. Finishing a craft-and-equip navigates back, shows the changed stats and
 * plays a sound.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
    public class EquipmentDetailsView : View, IGameComponent<EquipmentDetailsViewParams>, HideableGameComponent
    {
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public ShowHudNavBackButtonSignal<bool, string> showHudNavBackButtonSignal { get; set; }
        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }
        [Inject]
        public CraftAndEquipSignal<CraftAndEquipParams> craftAndEquipSignal { get; set; }
        [Inject]
        public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }
        [Inject]
        public ShowInventoryItemFindViewSignal<ShowInventoryItemFindViewParams> showInventoryItemFindViewSignal { get; set; }
        [Inject]
        public ShowStatsOnEquipSignal<List<StatBoostDefinition>> showStatsOnEquipSignal { get; set; }
        [Inject]
        public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }

        [SerializeField]
        private MandalaCraftingPanelOrg mandalaCraftingPanelOrg;

        private CardStateInfo currentCharacter;
        private int slotIndex;
        private EquipmentDefinition currentEquipmentDefinition;
        /// <summary>
        /// A non-null value means Update keeps handing the stored highlight to the FTUE system
        /// every frame.
        /// </summary>
        private Action<FtueSequenceStepHighlight> ftueCallback;
        private FtueSequenceStepHighlight highlight;
        private RectTransform equipButtonRectTransform;
        private RectTransform craftButtonRectTransform;

        protected override void Awake()
        {
            base.Awake();
        }

        void Update()
        {
            if (this.ftueCallback != null)
            {
                // Equipping takes priority: the craft button is highlighted only when the item
                // can't be equipped but can be crafted. If neither is possible, no callback fires
                // that frame.
                if (CanEquip())
                {
                    this.highlight.element = this.equipButtonRectTransform;
                    this.ftueCallback(this.highlight);
                }
                else if (playerService.CanCraftEquipment(currentEquipmentDefinition, true))
                {
                    this.highlight.element = this.craftButtonRectTransform;
                    this.ftueCallback(this.highlight);
                }
            }
        }

        public virtual void Init()
        {
        }

        public void Show(EquipmentDetailsViewParams viewParams)
        {
            gameObject.SetActive(true);

            //show back button.
            showHudNavBackButtonSignal.Dispatch(true, "Equipment Details");

            //populate details
            this.ftueCallback = null;
            // The callback has just been cleared, so a highlight registered for a previous item
            // isn't driven against this one. A new one arrives only through
            // FtueNeedsHighlightElement.
            DisplayEquipmentDetails(viewParams);

            // This must come after the details are displayed, because the trigger depends on the
            // newly resolved definition.
            this.SendFtueTrigger();
        }

        private void SendFtueTrigger()
        {
            // With no resolved definition, no FTUE trigger is sent at all.
            if (this.currentEquipmentDefinition != null)
            {
                if (this.CanEquip() || playerService.CanCraftEquipment(currentEquipmentDefinition, true))
                {
                    this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.EquipmentDetailsViewEntered_CanEquip);
                }
                else
                {
                    this.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
                }
            }
        }

        public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
        {
            switch (highlight.highlightElement)
            {
                case FtueSequenceStepHighlight.HighlightElements.EquipmentDetailsView_CraftOrEquipButton:
                    this.highlight = highlight;
                    this.ftueCallback = callback;

                    // Both button transforms are cached here so that Update doesn't look them up
                    // every frame.
                    this.equipButtonRectTransform = this.mandalaCraftingPanelOrg.GetEquipButton().GetComponent<RectTransform>();
                    this.craftButtonRectTransform = this.mandalaCraftingPanelOrg.GetCraftButton().GetComponent<RectTransform>();

                    // This changes the same highlight object that was just stored, so later
                    // callbacks carry the rectangular style.
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                    break;
                default:
                    // Another view's element: this view stops updating its own highlight.
                    this.ftueCallback = null;
                    break;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// detail Screen 
        public void DisplayEquipmentDetails(EquipmentDetailsViewParams detailParams)
        {
            this.currentCharacter = detailParams.currentCharacter;
            this.slotIndex = detailParams.slotIndex;
            // If no definition is found for the item, the page is left unpopulated and
            // SendFtueTrigger does nothing.
            this.currentEquipmentDefinition = equipmentRulesService.GetEquipmentDefinition(detailParams.equipment);
            PopulatePageForCurrentEquipment();
        }

        public void PopulatePageForCurrentEquipment()
        {
            if (this.currentEquipmentDefinition != null)
            {
                // The panel also receives the character's equipment level and whether the slot is
                // already filled.
                this.mandalaCraftingPanelOrg.Populate(this, this.currentEquipmentDefinition, this.currentCharacter.GetEquipmentLevel(), this.currentCharacter.HasEquipmentAtSlot(slotIndex));
            }
        }

        public bool OnNavBackButtonTriggered()
        {
            Hide();
            return true;
        }

        public void OnPlayerModelUpdated()
        {
            PopulatePageForCurrentEquipment();
        }

        public void OnEquipmentButton(string equipmentId, int requiredAmount)
        {
            var showDetailsParams = new ShowInventoryItemDetailsParams();
            showDetailsParams.itemId = MonocleGameConstants.GetEquipmentCurrencyName(equipmentId);
            showDetailsParams.requiredAmount = requiredAmount;
            // Passing SendFtueTrigger means the FTUE state is re-evaluated when the popup closes,
            // since equip or craft availability may have changed by then.
            showDetailsParams.callbackOnClose = this.SendFtueTrigger;

            this.showInventoryItemDetailsPopupViewSignal.Dispatch(showDetailsParams);
        }

        private bool CanEquip()
        {
            string equipmentProgressionId = currentCharacter.GetEquipmentProgressionID();
            // The currency is looked up from the character's progression, level and slot rather
            // than from the current definition. The item counts as equippable when at least one
            // unit of that currency is in the inventory.
            string equipmentCurrencyName = equipmentRulesService.GetEquipmentCurrencyName(equipmentProgressionId, currentCharacter.GetEquipmentLevel(), slotIndex);
            return playerService.HasInventoryItem(1, equipmentCurrencyName);
        }

        public void OnCraftButton()
        {
            if (playerService.CanCraftEquipment(currentEquipmentDefinition, true))
            {
                var craftAndEquipParams = new CraftAndEquipParams();
                craftAndEquipParams.equipmentItemName = currentEquipmentDefinition.id;
                craftAndEquipParams.cardDefId = currentCharacter.cardDefinitionID;
                craftAndEquipParams.slotIndex = slotIndex;
                craftAndEquipParams.callback = this.OnEquipEquipmentFinished;
                // When crafting completes, OnEquipEquipmentFinished receives the changed stats.
                craftAndEquipSignal.Dispatch(craftAndEquipParams);
            }
            else
            {
                // When the item can't be crafted, the find view is opened for one unit of the
                // item's currency.
                var requiredAmount = 1;
                var showFindParams = new ShowInventoryItemFindViewParams(MonocleGameConstants.GetEquipmentCurrencyName(currentEquipmentDefinition.id), requiredAmount);
                showInventoryItemFindViewSignal.Dispatch(showFindParams);
            }
        }

        public void OnEquipEquipmentFinished(List<StatBoostDefinition> statsModified)
        {
            // Navigation back is dispatched first, and only then are the stats shown and the
            // crafted sound played.
            this.navBackButtonTriggered.Dispatch(true);
            showStatsOnEquipSignal.Dispatch(statsModified);
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Equipment_Crafted);
        }
    }
}
