/*
 * Fills one collection card tile from a card definition, the player's card state (which may be
 * null) and shard counts, pulling the upgrade count, level and icon through services on the parent
 * CollectionView. OnCardButton reports the stored cardDefinitionID through onButtonPressed when a
 * listener is set.
 */
using UnityEngine;
using System;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle {
public class CollectionCardOrg : MonoBehaviour {
	[SerializeField]
	Text cardLabel;

    [SerializeField]
    Text cardDescLabel;

	[SerializeField]
	Image collectionImage;

	[SerializeField]
	CollectionCardStarOrg starOrganizer;
	
	[SerializeField]
	GameObject shardBackground;
	[SerializeField]
	Image shardFill;
	[SerializeField]
	Text shardText;
	
	[SerializeField]
	GameObject levelBox;
	[SerializeField]
	Text levelText;
	[SerializeField]
	ButtonBadgeOrg abilityUpgradeBadge;

	public Action<string> onButtonPressed;
	
	public string cardDefinitionID;
			
	public void SetCardStateInfo( CollectionView parentView,
	                              CardDefinitionInfo cdi,
	                              CardStateInfo csi,
	                              int shardCount,
	                              int neededShardCount) {
		cardLabel.text = LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName());

         // The show name goes on a second line of the title and is also placed on its own in the
         // description label.
         if (!string.IsNullOrEmpty(cdi.showName))
        {
            cardLabel.text += "\n" + cdi.showName;
        }

        cardDescLabel.text = cdi.showName;

        cardDefinitionID = cdi.cardDefinitionID;
        // Queried for every card but shown only when card state exists.
        int numUpgradesAvailable = parentView.playerService.GetNumUpgradesAvailableForCard(cardDefinitionID);
		// With no state, the level box and stars are hidden, the image is tinted black and the
		// badge is set to 0.
		if(csi == null) {
			levelBox.SetActive(false);
			starOrganizer.gameObject.SetActive(false);
			collectionImage.color = Color.black;
            abilityUpgradeBadge.SetValue(0, true);
		} else {
			levelBox.SetActive(true);
            // The level is derived from XP by the card rules service rather than read from the
            // state.
            levelText.text = "Level " + parentView.cardRulesService.GetLevelForXP(csi.xp);
            
            starOrganizer.gameObject.SetActive(true);
			starOrganizer.SetEvoLevel(csi.evoLevel, false);
			collectionImage.color = Color.white;

            abilityUpgradeBadge.SetValue(numUpgradesAvailable, true);
		}
		shardBackground.SetActive(true);
		// Divides only when the target is positive; for example, 3 of 10 shows "Shards:3/10" and a
		// fill of 0.3, while a target of 0 shows just the count with a full bar.
		if(neededShardCount > 0) {
			shardText.text = "Shards:" + shardCount+ "/" + neededShardCount;
			shardFill.fillAmount = (float)shardCount / (float)neededShardCount;
		} else {
			shardText.text = "Shards:" + shardCount;
			shardFill.fillAmount = 1;
		}
		
		Sprite newSprite = parentView.assetsMgtService.GetIcon(cdi.cardDefinitionID);
		// When no icon is found, the previous sprite is kept.
		if(newSprite != null) {
			collectionImage.sprite = newSprite;
		}
	}
	
	public void OnCardButton() {
		if(onButtonPressed != null) {
			onButtonPressed(cardDefinitionID);
		}
	}
}
}
