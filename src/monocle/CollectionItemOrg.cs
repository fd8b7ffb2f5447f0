/*
 * Drives one card tile in the collection view. Initialize blanks the tile and records the label
 * colours. SetCardStateInfo reads shard, upgrade, XP, evo and equipment data from the passed
 * services. It compares these with values cached from the last call and returns early when nothing
 * it tracks has changed. With no CardStateInfo the card counts as unowned: it gets a greyscale,
 * half-transparent headshot, a gated frame and empty equipment slots. Otherwise it shows level and
 * evo stars, and each EquipmentItemOrg is populated from the equipment rules for that slot.
 * Initialize must run first because it sets up the label colours used by both paths.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{
    public class CollectionItemOrg : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text cardLabel;

        [SerializeField]
        private GameObject collectionItemPanel;

        [SerializeField]
        private HeadshotImage characterHeadshotImage;

        [SerializeField]
        private CollectionCardStarOrg starOrganizer;

        [SerializeField]
        private TMP_Text levelText;

        [SerializeField]
        private ButtonBadgeOrg abilityUpgradeBadge;

        /// <summary>
        /// Defaults only; Initialize replaces both colours before they are used.
        /// </summary>
        Color ownedLabelColor = Color.yellow;
        Color unownedLabelColor = Color.gray;

        [SerializeField]
        private GameObject shardBackground;

        [SerializeField]
        private Image shardFill;

        [SerializeField]
        private TMP_Text shardText;

        [SerializeField]
        private EquipmentItemOrg[] equipmentItemOrgs;

        /// <summary>
        /// Cached values from the last redraw; SetCardStateInfo compares fresh data against them to
        /// decide whether to redraw.
        /// </summary>
        public string currentCardDefinitionID;
        int currentShardCount;
        int currentNeededShardCount;
        int currentNumEquippedItems;
        int currentNumUpgrades;
        bool currentlyIsOwned;
        int currentLevel;
        int currentEvoLevel;
        /// <summary>
        /// The parameter of SetCardStateInfo shares this name, so that method does not assign this
        /// field.
        /// </summary>
        public COLLECTION_ITEM_MODE viewMode;

        /// <summary>
        /// Also called by CollectionRowItemOrg.ClearUnusedItems to blank tiles that hold no card.
        /// </summary>
        public void Initialize()
        {
            // Reads the label's colour at the time of the call, so the owned colour is whatever
            // the label currently shows.
            ownedLabelColor = cardLabel.color;
            unownedLabelColor = Color.gray;
            // Example: grey with alpha 0.25 gives a faint label for cards the player does not own.
            unownedLabelColor.a = 0.25f;

            // The panel stays hidden until SetCardStateInfo turns it back on.
            collectionItemPanel.SetActive(false);

            currentCardDefinitionID = string.Empty;
            currentShardCount = 0;
            currentNeededShardCount = 0;
            currentlyIsOwned = false;
            currentLevel = 0;
            currentEvoLevel = 0;
        }

        public void SetCardStateInfo(
            MonocleAssetsManagementService assetsMgtService, CardRulesService cardRulesService,
            PlayerService playerService, EquipmentRulesService equipmentRulesService,
            CardDefinitionInfo cdi, CardStateInfo csi,
            COLLECTION_ITEM_MODE viewMode = COLLECTION_ITEM_MODE.GRID)
        {
            // These three counts are fetched on every call, even when the early return below skips
            // the redraw.
            int shardCount = playerService.GetNumShardsForCard(cdi.cardDefinitionID);
            int neededShardCount = playerService.GetNumNeededShardsForCard(cdi.cardDefinitionID);
            int upgradeCount = playerService.GetNumUpgradesAvailableForCard(cdi.cardDefinitionID);

            // Reactivated before the change check, so a tile cleared by Initialize shows again
            // even when the cached data still matches.
            if (collectionItemPanel != null && collectionItemPanel.activeSelf == false)
            {
                collectionItemPanel.SetActive(true);
            }

            //only update details if the state changes.
            bool needsUpdate = false;
            // viewMode is not part of this check, so a call that changes only the mode returns
            // early and leaves label and shard bar visibility as before.
            if (currentCardDefinitionID != cdi.cardDefinitionID)
            {
                needsUpdate = true;
            }
            if (currentShardCount != shardCount)
            {
                needsUpdate = true;
            }
            if (currentNeededShardCount != neededShardCount)
            {
                needsUpdate = true;
            }
            if (currentNumUpgrades != upgradeCount)
            {
                needsUpdate = true;
            }
            // A null state means the player does not own the card.
            if (csi == null)
            {
                currentlyIsOwned = false;
            }
            else
            {
                // Going from unowned to owned always forces a redraw.
                if (!currentlyIsOwned)
                {
                    needsUpdate = true;
                }
                currentlyIsOwned = true;

                // The level is derived from XP here only to compare it; it is stored in
                // currentLevel during the redraw.
                int calculatedLevel = cardRulesService.GetLevelForXP(csi.xp);
                if (currentLevel != calculatedLevel)
                {
                    needsUpdate = true;
                }

                int numEquippedItems = 0;
                // Counts true slots; example: [true, false, true] gives 2.
                foreach (bool equippedState in csi.equipmentAtSlots)
                {
                    if (equippedState)
                    {
                        ++numEquippedItems;
                    }
                }
                if (currentNumEquippedItems != numEquippedItems)
                {
                    needsUpdate = true;
                }
                // Stored before the early return, unlike the other cached values, which are only
                // written once a redraw happens.
                currentNumEquippedItems = numEquippedItems;

                if (currentEvoLevel != csi.evoLevel)
                {
                    needsUpdate = true;
                }
            }

            // Nothing tracked changed, so the existing visuals are kept.
            if (!needsUpdate)
            {
                return;
            }

            currentCardDefinitionID = cdi.cardDefinitionID;
            currentShardCount = shardCount;
            currentNeededShardCount = neededShardCount;
            currentNumUpgrades = upgradeCount;

            // Not null-checked, so this badge must be assigned in the editor.
            abilityUpgradeBadge.SetValue(upgradeCount, true);

            if (cardLabel != null)
            {
                cardLabel.text = LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName());
            }

            if (!starOrganizer.gameObject.activeSelf)
            {
                starOrganizer.gameObject.SetActive(true);
            }

            if (csi == null)
            {
                // An unowned card shows the stars for the card's first evo level.
                starOrganizer.SetEvoLevel(cdi.firstEvoLevel, true);
                cardLabel.color = unownedLabelColor;
                if (levelText != null)
                {
                    levelText.gameObject.SetActive(false);
                }

                // Unowned cards use the frame icon for a disabled equipment level.
                string gatedIconName = equipmentRulesService.GetIconForDisabledEquipmentLevel();
                if (!string.IsNullOrEmpty(gatedIconName))
                {
                    Sprite gatedSprite = assetsMgtService.GetIcon(gatedIconName);
                    if (gatedSprite != null)
                    {
                        characterHeadshotImage.frameTexture = gatedSprite.texture;
                    }
                }

                // Greyscale plus alpha 0.5 marks the headshot as unowned; the owned path below
                // restores both.
                characterHeadshotImage.greyscaleEnabled = true;

                Color characterHeadshotColor = characterHeadshotImage.color;
                characterHeadshotColor.a = 0.5f;
                characterHeadshotImage.color = characterHeadshotColor;

                if (equipmentItemOrgs != null)
                {
                    for (int currentItem = 0; currentItem < equipmentItemOrgs.Length; ++currentItem)
                    {
                        if (equipmentItemOrgs[currentItem] != null)
                        {
                            equipmentItemOrgs[currentItem].gameObject.SetActive(true);
                            // A null definition makes each slot hide its item and state images.
                            equipmentItemOrgs[currentItem].Populate(null, false, false, false, false);
                        }
                    }
                }

            }
            else
            {
                // currentLevel and currentEvoLevel are only updated on this owned path.
                currentLevel = cardRulesService.GetLevelForXP(csi.xp);
                currentEvoLevel = csi.evoLevel;
                starOrganizer.SetEvoLevel(csi.evoLevel, false);

                characterHeadshotImage.greyscaleEnabled = false;
                Color characterHeadshotColor = characterHeadshotImage.color;
                characterHeadshotColor.a = 1.0f;
                characterHeadshotImage.color = characterHeadshotColor;

                cardLabel.color = ownedLabelColor;

                if (levelText != null)
                {
                    levelText.gameObject.SetActive(true);
                    levelText.text = currentLevel.ToString();
                }

                if (equipmentItemOrgs != null)
                {
                    for (int currentItem = 0; currentItem < equipmentItemOrgs.Length; ++currentItem)
                    {
                        if (equipmentItemOrgs[currentItem] != null)
                        {
                            // The loop index is used as the slot index for both the state lookup
                            // and the rules service, so array order must match slot order.
                            bool itemEquipped = csi.HasEquipmentAtSlot(currentItem);
                            string currentProgression = csi.GetEquipmentProgressionID();
                            string itemID = equipmentRulesService.GetEquipmentID(currentProgression, csi.GetEquipmentLevel(), currentItem);
                            string currencyName = equipmentRulesService.GetEquipmentCurrencyName(currentProgression, csi.GetEquipmentLevel(), currentItem);
                            EquipmentDefinition tempDef = equipmentRulesService.GetEquipmentDefinition(itemID);
                            bool ownsItem = playerService.HasInventoryItem(1, currencyName);
                            bool canCraftItem = playerService.CanCraftEquipment(tempDef, false);
                            // Compares csi.level with the item's requirement, not the XP-derived
                            // currentLevel; tempDef is dereferenced without a null check, so the
                            // rules must return a definition for every slot.
                            bool levelMet = csi.level >= tempDef.requiredLevel;
                            equipmentItemOrgs[currentItem].gameObject.SetActive(true);
                            equipmentItemOrgs[currentItem].Populate(tempDef, itemEquipped, ownsItem, canCraftItem, levelMet);
                        }
                    }
                }

                // The headshot frame reflects the card's current equipment level.
                string iconName = equipmentRulesService.GetIconForEquipmentLevel(csi.equipmentLevel);
                if (!string.IsNullOrEmpty(iconName))
                {
                    Sprite currentlyEquippedSprite = assetsMgtService.GetIcon(iconName);
                    if (currentlyEquippedSprite != null)
                    {
                        characterHeadshotImage.frameTexture = currentlyEquippedSprite.texture;
                    }
                }
            }


            if (shardText != null && shardFill != null)
            {
                // Example: 3 of 10 shards shows "3/10" and fills 0.3; the float casts keep integer
                // division from giving 0. A needed count of 0 or less shows the localized
                // max-shards text with a full bar.
                if (neededShardCount > 0)
                {
                    shardText.text = shardCount + "/" + neededShardCount;
                    shardFill.fillAmount = (float)shardCount / (float)neededShardCount;
                }
                else
                {
                    shardText.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.MaxShards");
                    shardFill.fillAmount = 1;
                }
            }

            // The headshot icon is looked up by the card definition ID; a missing icon leaves the
            // previous sprite in place.
            Sprite headshot = assetsMgtService.GetIcon(cdi.cardDefinitionID);
            if (headshot != null)
            {
                characterHeadshotImage.sprite = headshot;
            }

            // Carousel mode hides the name label and shard bar; every other mode shows them.
            if (cardLabel != null)
            {
                cardLabel.gameObject.SetActive((viewMode != COLLECTION_ITEM_MODE.CAROUSEL));
            }

            if (shardBackground != null)
            {
                shardBackground.gameObject.SetActive((viewMode != COLLECTION_ITEM_MODE.CAROUSEL));
            }
        }
    }
}
