/*
 * Fills one daily-reward slot from its parameters. The item name picks an icon through the parent
 * popup's asset service, and shard items are drawn as a character card instead of a plain icon.
 * The claimed flag chooses between a localized claimed label and the quantity. The parent popup
 * supplies every service used here, so it must be set before Populate runs. Selecting the slot
 * hands the slot itself to the callback from the parameters, and the popup can toggle its
 * highlight and read back its item name.
 */
using System;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class DailyRewardsItemOrgParams : IViewOrganizerParameter
    {
        public DailyRewardsPopupView parentDailyRewardsPopupView;
        public string itemName;
        public int itemQuantity;
        public bool hasBeenClaimed;
        public Action<DailyRewardsItemOrg> buttonCallback;
    }

    public class DailyRewardsItemOrg : MonoBehaviour, IViewOrganizer
    {
        [SerializeField]
        public Image iconBackground;
        
        [SerializeField]
        public Image iconImage;
        
        [SerializeField]
        public CharacterCarouselItem characterCarouselItem;
        
        [SerializeField]
        private TMPro.TMP_Text iconQtyText;
        
        [SerializeField]
        private Image isClaimedImage;

        [SerializeField]
        private Image highlightedImage;
        
        private string currentItemName;
        private Action<DailyRewardsItemOrg> onButtonCallback;
        private int currentInventoryShardQty;

        protected DailyRewardsItemOrgParams parameters;

        public void Populate(IViewOrganizerParameter p)
        {
            // A parameter of any other type makes this cast throw.
            parameters = (DailyRewardsItemOrgParams) p;
            onButtonCallback = parameters.buttonCallback;

            currentItemName = parameters.itemName;
            
            MonocleAssetInfo currentInventoryAssetInfo;
            Sprite icon = parameters.parentDailyRewardsPopupView.assetsMgtService.GetIcon(currentItemName, out currentInventoryAssetInfo);
            // A shard is shown through the carousel card, which is looked up by the card id taken
            // from the shard's item name. The plain icon background is hidden for shards.
            if (currentInventoryAssetInfo.isShard)
            {
                characterCarouselItem.gameObject.SetActive(true);
                
                CardDefinitionInfo cardDefinitionInfo =
                    parameters.parentDailyRewardsPopupView.cardDefinitionService.GetCardDefinition(MonocleGameConstants.GetCardIdFromShardItemName(currentItemName));
                characterCarouselItem.SetCardStateInfo(
                    parameters.parentDailyRewardsPopupView.assetsMgtService,
                    parameters.parentDailyRewardsPopupView.cardRulesService,
                    parameters.parentDailyRewardsPopupView.equipmentRulesService,
                    cardDefinitionInfo,
                    null,
                    0,
                    true,
                    true,
                    false);
                    iconBackground.gameObject.SetActive(false);
            }
            else
            {
                characterCarouselItem.gameObject.SetActive(false);
                // With no icon found, the image keeps whatever sprite it already had.
                if (icon != null)
                {
                    iconImage.sprite = icon;
                }
                iconBackground.gameObject.SetActive(true);
            }

            if (parameters.hasBeenClaimed)
            {
                isClaimedImage.gameObject.SetActive(true);
                // A claimed slot shows the localized claimed text in place of its quantity.
                iconQtyText.text = LocalizationManager.GetInstance()
                    .GetString("kLang_DailyRewards.Claimed");
            }
            else
            {
                isClaimedImage.gameObject.SetActive(false);
                // A negative quantity leaves the label blank, while 0 is still shown as "0".
                if (parameters.itemQuantity >= 0)
                {
                    iconQtyText.text = parameters.itemQuantity.ToString();
                }
                else
                {
                    iconQtyText.text = String.Empty;
                }
            }
        }

        public string GetCurrentItemName()
        {
            return currentItemName;
        }

        /// <summary>
        /// Only the highlight overlay changes; the claimed state and quantity stay as Populate left
        /// them.
        /// </summary>
        public void SetIsHighlight(bool isHighlighted)
        {
            highlightedImage.gameObject.SetActive(isHighlighted);
        }

        /// <summary>
        /// Does nothing when the parameters gave no callback.
        /// </summary>
        public void OnItemSelected()
        {
            if(onButtonCallback != null)
            {
                onButtonCallback(this);
            }
        }
    }
}
