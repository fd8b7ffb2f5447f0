/*
 * Lists every reward of a purchase in one horizontal summary. Populate destroys earlier entries
 * and builds a title from the store item's localized name, or a generic summary title when there
 * is no store item. It then adds a character carousel entry for each awarded card and each shard
 * item, adds a basic reward row for other non-card items, and scrolls back to the start. Card
 * entries use the player's current card state; shard entries pass no card state and show the shard
 * quantity as detail text.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class RewardSummaryOrg : MonoBehaviour, IViewOrganizer
    {
        #region UI

        [SerializeField]
        private Transform contentParent;

        [SerializeField]
        private CharacterCarouselItem characterCarouselItemPrefab;

        [SerializeField]
        private SimulateRewardsItemOrg rewardsItemPrefab;

        [SerializeField]
        private TMP_Text title;

        [SerializeField]
        private ScrollRect scrollView;

        #endregion

        #region Private

        private RewardSummaryOrgParams orgParams;
        #endregion

        #region Public

        public void Populate(IViewOrganizerParameter parameters)
        {
            // if re-populating, we need to clear the lists
            for (int i = 0; i < contentParent.childCount; i++)
            {
                Destroy(contentParent.GetChild(i).gameObject);
            }
            orgParams = (RewardSummaryOrgParams)parameters;

            // Example: with a store definition the title is the localized store item name, a
            // space, then the localized summary word.
            if (orgParams.rewards.storeDefinitionInfo != null)
            {
                title.text = LocalizationManager.GetInstance().GetString(orgParams.rewards.storeDefinitionInfo.itemName)
                    + ' ' + LocalizationManager.GetInstance().GetString("kLang_RewardRoom.Summary");
            }
            else
            {
                title.text = LocalizationManager.GetInstance().GetString("kLang_RewardRoom.Summary");
            }

            if (orgParams.rewards.cardsAwarded != null)
            {
                foreach(CardInfo cardInfo in orgParams.rewards.cardsAwarded)
                {
                    CardDefinitionInfo cardDefinitionInfo = orgParams.cardDefinitionService.GetCardDefinition(cardInfo.cardID);

                    // get the card state in case it doesn't have the metadata attached to this reward yet
                    CardStateInfo cardStateInfo = orgParams.playerService.GetCardStateInfo(cardInfo.cardID);

                    CharacterCarouselItem characterItem = Instantiate(characterCarouselItemPrefab, contentParent);
                    // The card definition and the player's card state both come from cardID, so
                    // the entry reflects what the player now owns.
                    characterItem.SetCardStateInfo(orgParams.assetsMgtService, orgParams.cardRulesService, orgParams.equipmentRulesService, cardDefinitionInfo, cardStateInfo, 0, false, true, false);
                }
            }

            if (orgParams.rewards.itemsAwarded != null)
            {
                foreach(InventoryInfo inventoryInfo in orgParams.rewards.itemsAwarded)
                {
                    MonocleAssetInfo assetInfo;
                    Sprite sprite = orgParams.assetsMgtService.GetIcon(inventoryInfo.itemName, out assetInfo);
                    // A shard is recognised by isShard alone, and the card id comes from its item
                    // name.
                    if (assetInfo.isShard)
                    {
                        string cardDefinitionID = MonocleGameConstants.GetCardIdFromShardItemName(inventoryInfo.itemName);
                        CardDefinitionInfo cardDefinitionInfo = orgParams.cardDefinitionService.GetCardDefinition(cardDefinitionID);
                        CharacterCarouselItem characterItem = Instantiate(characterCarouselItemPrefab, contentParent);
                        characterItem.SetCardStateInfo(orgParams.assetsMgtService, orgParams.cardRulesService, orgParams.equipmentRulesService, cardDefinitionInfo, null, 0, true, true, false);

                        // The detail text is the raw quantity with no unit formatting.
                        characterItem.SetDetailText(inventoryInfo.itemQuantity.ToString());
                    }
                    else if(!assetInfo.isCard)
                    {
                        // Items flagged as cards get no row in this loop; other items get a
                        // SimulateRewardsItemOrg with the find panel turned off.
                        RewardsItemOrgParams paramsPopulate = new RewardsItemOrgParams();
                        paramsPopulate.assetsMgtService = orgParams.assetsMgtService;
                        paramsPopulate.cardDefinitionService = orgParams.cardDefinitionService;
                        paramsPopulate.itemName = inventoryInfo.itemName;
                        paramsPopulate.itemQuantity = inventoryInfo.itemQuantity;
                        paramsPopulate.playerService = orgParams.playerService;
                        paramsPopulate.showFindPanel = false;

                        SimulateRewardsItemOrg rewardsItem = Instantiate(rewardsItemPrefab, contentParent);
                        rewardsItem.Populate(paramsPopulate);
                    }
                }
            }

            // A value of 0 scrolls the horizontal list back to its left edge for a fresh view.
            scrollView.horizontalNormalizedPosition = 0;

        }

        #endregion
    }
}
