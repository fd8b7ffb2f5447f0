/*
 * Fills a panel that shows one card's localized name, its carousel entry, an element and its
 * rating with equipment. SetCardInfo first turns the card's XP into a level and collects its
 * equipment stat modifiers. It then builds a new CardStateInfo from them and passes it to the
 * carousel item. Clear only hides the item panel.
 */
using System.Collections.Generic;
using UnityEngine;

using TMPro;

using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class BorrowHeroCharacterPanelOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text cardLabel;
        [SerializeField] private TMP_Text cardRatingLabel;
        [SerializeField] private GameObject collectionItemPanel;
        [SerializeField] private CharacterCarouselItem characterCarouselItem;

        public void Clear()
        {
            collectionItemPanel.SetActive(false);
        }

        public void SetCardInfo(MonocleAssetsManagementService assetsMgtService, CardRulesService cardRulesService, EquipmentRulesService equipmentRulesService, CardDefinitionInfo cdi, CardInfo cardInfo, List<string> setElementTags)
        {
            if(collectionItemPanel != null)
            {
                collectionItemPanel.SetActive(true);
            }

            if (cardLabel != null)
            {
                cardLabel.text = LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName());
            }

            // This state object exists only for display. The rating read at the end includes the
            // equipment modifiers gathered here.
            CardStateInfo csi = new CardStateInfo();

            int level = cardRulesService.GetLevelForXP(cardInfo.xp);
            Dictionary<SkillAction.Stats, float> modifiers = equipmentRulesService.GetStatModifersFromEquipment(cardInfo, cdi.equipmentProgressionDefID);
            csi.PopulateFromCardInfo(cardInfo, cdi, level, modifiers, string.Empty);

            characterCarouselItem.SetCardStateInfo(assetsMgtService, cardRulesService, equipmentRulesService, cdi, csi, 0, false, true, false);
            // setElementTags must hold at least one entry, and only the first is used. An empty
            // list throws here.
            characterCarouselItem.PopulateElement(setElementTags[0], cdi, assetsMgtService);

            cardRatingLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + ": " + csi.GetRatingWithEquipment().ToString();
        }
    }
}
