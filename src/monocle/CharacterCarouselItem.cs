/*
 * Fills one card cell in a character carousel in one of three looks: owned (coloured headshot,
 * stars at the card's evolution level, level text and an equipment frame), not owned (greyscale
 * unless forced to colour, stars at the first evolution level, and the disabled-equipment frame),
 * or shard. The shard look is applied after the ownership branch and overrides its stars,
 * greyscale and frame. InitializeEmpty turns the cell into a blank placeholder instead, and
 * PopulateElement shows or hides an element icon for a targeted element.
 */
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel.Design;
using TMPro;

namespace jalvabex.prirovex.monocle
{
    public class CharacterCarouselItem : MonoBehaviour
    {
        #region Member

        [SerializeField] private HeadshotImage characterHeadshotImage;
        [SerializeField] private CollectionCardStarOrg starOrganizer;
        [SerializeField] private TMP_Text levelText;
        [SerializeField] private TMP_Text detailsText;
        [SerializeField] private ButtonBadgeOrg abilityUpgradeBadge;
        [SerializeField] private Image characterSelectedImage;
        [SerializeField] private Image background;
        [SerializeField] private Image elementTag;

        [SerializeField] private GameObject firstTimeTag;

        public Button button;

        /// <summary>
        /// Copied from the card definition on each SetCardStateInfo call.
        /// </summary>
        public string cardDefinitionID;
        #endregion

        /// <summary>
        /// A null card state means the player does not own the card. Background and element tag are
        /// hidden at the start, so a cell reused from InitializeEmpty or PopulateElement loses them
        /// until those are called again.
        /// </summary>
        public void SetCardStateInfo(MonocleAssetsManagementService assetsMgtService,
            CardRulesService cardRulesService,
            EquipmentRulesService equipmentRulesService, 
            CardDefinitionInfo cdi, 
            CardStateInfo csi,
            int badgeValue,
            bool showAsShard = false,
            bool alwaysShowInColor = false,
            bool showFirstTimeTag = false)
        {
            cardDefinitionID = cdi.cardDefinitionID;
            //Show Badge around entire card
            if (abilityUpgradeBadge != null)
            {
                abilityUpgradeBadge.SetValue(badgeValue);
            }

            showFirstTimeTag = false;
            if(firstTimeTag != null)
            {
                firstTimeTag.gameObject.SetActive(showFirstTimeTag);
            }

            if(background != null)
            {
                background.gameObject.SetActive(false);
            }
            if(elementTag != null)
            {
                elementTag.gameObject.SetActive(false);
            }

            // Not owned: stars show the card's first evolution level unless drawn as a shard, and
            // the level text is disabled.
            if(csi == null)
            {
                //Player doesn't have card
                if(starOrganizer != null)
                {
                    if(showAsShard)
                    {
                        starOrganizer.gameObject.SetActive(false);
                    }
                    else
                    {
                        starOrganizer.gameObject.SetActive(true);
                        starOrganizer.SetEvoLevel(cdi.firstEvoLevel);
                    }
                }
                if(levelText != null)
                {
                    levelText.enabled = false;
                }
                string frameImageName = equipmentRulesService.GetIconForDisabledEquipmentLevel();
                if (!string.IsNullOrEmpty(frameImageName))
                {
                    Sprite image = assetsMgtService.GetIcon(frameImageName);
                    if (image != null)
                    {
                        // The frame keeps its previous texture if no icon name or sprite is found.
                        characterHeadshotImage.frameTexture = image.texture;
                    }
                }
                characterHeadshotImage.greyscaleEnabled = !alwaysShowInColor;
            }
            else
            {
                //Player has the card
                if (starOrganizer != null)
                {
                    starOrganizer.gameObject.SetActive(true);
                    starOrganizer.SetEvoLevel(csi.evoLevel);
                }
                characterHeadshotImage.greyscaleEnabled = false;
                if (levelText != null)
                {
                    levelText.enabled = true;
                    // A stored level of zero or less falls back to the level derived from the
                    // card's XP.
                    if(csi.level > 0)
                    {
                        levelText.text = csi.level.ToString();
                    }
                    else
                    {
                        levelText.text = cardRulesService.GetLevelForXP(csi.xp).ToString();
                    }
                   
                }
                string frameImageName = equipmentRulesService.GetIconForEquipmentLevel(csi.equipmentLevel);
                if (!string.IsNullOrEmpty(frameImageName))
                {
                    Sprite image = assetsMgtService.GetIcon(frameImageName);
                    if (image != null)
                    {
                        characterHeadshotImage.frameTexture = image.texture;
                    }
                }
            }

            Sprite headShotImage = assetsMgtService.GetIcon(cdi.cardDefinitionID);
            if (headShotImage != null)
            {
                characterHeadshotImage.sprite = headShotImage;
            }

            // Shard look: the frame texture is cleared and a shard background and shard mask are
            // applied, so none of the ownership styling shows.
            if(showAsShard)
            {
                if (starOrganizer != null)
                {
                    starOrganizer.gameObject.SetActive(false);
                }
                levelText.gameObject.SetActive(false);
                characterHeadshotImage.greyscaleEnabled = false;
                characterHeadshotImage.frameTexture = null;

                string backgroundImageName = cardRulesService.GetIconForCardShard();
                if (!string.IsNullOrEmpty(backgroundImageName))
                {
                    Sprite image = assetsMgtService.GetIcon(backgroundImageName);
                    if (image != null)
                    {
                        characterHeadshotImage.backgroundTexture = image.texture;
                    }
                }
                string maskImageName = cardRulesService.GetIconForCardShardMask();
                if (!string.IsNullOrEmpty(maskImageName))
                {
                    Sprite image = assetsMgtService.GetIcon(maskImageName);
                    if (image != null)
                    {
                        characterHeadshotImage.maskTexture = image.texture;
                    }
                }
            }
            else
            {
                // Clearing the background texture removes a shard background left over from an
                // earlier shard use of this cell.
                levelText.gameObject.SetActive(true);
                characterHeadshotImage.backgroundTexture = null;
                string maskImageName = cardRulesService.GetIconForCardMask();
                if (!string.IsNullOrEmpty(maskImageName))
                {
                    Sprite image = assetsMgtService.GetIcon(maskImageName);
                    if (image != null)
                    {
                        characterHeadshotImage.maskTexture = image.texture;
                    }
                }
            }

            if(detailsText != null)
            {
                // Details text is reset on each populate; SetDetailText must be called afterwards
                // to show any.
                detailsText.text = string.Empty;
            }
        }

        public void SetDetailText(string newText)
        {
            if(detailsText != null)
            {
                detailsText.text = newText;
            }
        }

        public void SetSelectedState(bool selected)
        {
            characterSelectedImage.enabled = selected;
        }

        /// <summary>
        /// Placeholder state: hides the headshot, stars, level, badge and selection marker, and
        /// shows the background that SetCardStateInfo hides.
        /// </summary>
        public void InitializeEmpty()
        {
            if(characterHeadshotImage != null)
            {
                characterHeadshotImage.gameObject.SetActive(false);
            }

            if(starOrganizer != null)
            {
                starOrganizer.gameObject.SetActive(false);
            }

            if(levelText != null)
            {
                levelText.gameObject.SetActive(false);
            }

            if(abilityUpgradeBadge != null)
            {
                abilityUpgradeBadge.gameObject.SetActive(false);
            }

            if(characterSelectedImage != null)
            {
                characterSelectedImage.gameObject.SetActive(false);
            }

            if(background != null)
            {
                background.gameObject.SetActive(true);
            }

            if(detailsText != null)
            {
                detailsText.text = string.Empty;
            }
        }

        /// <summary>
        /// Shows the element icon only when the target tag is found in the card's tags after one of
        /// the four element names has been seen; the icon name is the tag appended to
        /// "icon_element_". Otherwise the icon is hidden.
        /// </summary>
        public void PopulateElement(string targetedElementTag, CardDefinitionInfo cdi, MonocleAssetsManagementService assetsMgtService)
        {
            if(elementTag != null)
            {
                int tagCount = cdi.tags.Count;
                bool hasElement = false;
                for(int i = 0; i < tagCount; ++i)
                {
                    string tag = cdi.tags[i];
                    
                    switch(tag)
                    {
                        case "nature":
                        case "dark":
                        case "war":
                        case "magic":
                        hasElement = true;
                        break;
                    }

                    if(hasElement && tag == targetedElementTag)
                    {
                        elementTag.gameObject.SetActive(true);
                        elementTag.sprite = assetsMgtService.GetIcon("icon_element_" + tag);
                        return;
                    }
                }

                //If it does not have the element we are looking for, hide the element tag
                elementTag.gameObject.SetActive(false);
            }
        }
    }
}
