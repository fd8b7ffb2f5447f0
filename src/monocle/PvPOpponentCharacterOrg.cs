/*
 * Shows an opponent's card: its level text, its evolution stars and its portrait, fetched by card
 * definition ID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class PvPOpponentCharacterOrg : MonoBehaviour
    {
        public void SetCardStateInfo( MonocleAssetsManagementService assetsMgtService, CardDefinitionInfo cdi, int level, int evoLevel)
        {
            levelText.text = level.ToString();
            starOrganizer.SetEvoLevel(evoLevel, false);
            var icon = assetsMgtService.GetIcon(cdi.cardDefinitionID);
            // A missing icon keeps whatever sprite the image already has.
            if (icon != null)
            {
                characterImage.sprite = icon;
            }
        }
        
        [SerializeField] Image characterImage;
        [SerializeField] CollectionCardStarOrg starOrganizer;
        [SerializeField] Text levelText;

        public Action<string> onButtonPressed;
    }
}
