/*
 * Fills the card's main panel with its localized name and tags, and, for an owned card only, its
 * rating, equipment level row, one item per equipment slot and the equipment level upgrade button.
 * Each slot's item comes from the equipment rules for the card's progression and current equipment
 * level. It is shown with whether the player holds its currency item, can craft it and meets its
 * level requirement. For an unowned card the equipment controls are hidden and the card state is
 * not read. GetFirstEquippableSlotButton depends on the slot items filled by the last Populate.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class CardMainPanelOrg : MonoBehaviour
	{
		[SerializeField]
		private CardEquipmentLevelOrg cardEquipmentLevelOrg;

		[SerializeField]
		private TMP_Text cardNameLabel;
		[SerializeField]
		private TMP_Text cardRatingLabel;
		[SerializeField]
		private TMP_Text cardTagsLabel;

		[SerializeField]
		private Button[] equipmentButtons;
		[SerializeField]
		private EquipmentItemOrg[] equipmentItemOrgs;

		[SerializeField]
		private Button increaseEquipmentLevelButton;
		[SerializeField]
		private ButtonBadgeOrg increaseEquipmentLevelButtonBadge;
		[SerializeField]
		private TMP_Text increaseEquipmentLevelButtonText;

		/// <summary>
		/// Kept for GetFirstEquippableSlotButton, which checks it for null.
		/// </summary>
		private CardStateInfo currentCardStateInfo;

		public void Populate(CardDetailsView parentView, CardDefinitionInfo cardDefinitionInfo, CardStateInfo cardStateInfo)
		{
			currentCardStateInfo = cardStateInfo;
			cardNameLabel.text = LocalizationManager.GetInstance().GetString(cardDefinitionInfo.GetLocKeyForName());
			bool playerHasCard = parentView.playerService.PlayerHasCard(cardDefinitionInfo.cardDefinitionID);

			cardTagsLabel.text = string.Empty;
			cardRatingLabel.text = string.Empty;

			if (playerHasCard == true)
			{
				int currentEquipmentLevel = cardStateInfo.GetEquipmentLevel();

				cardRatingLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetRatingWithEquipment()) + "\n";

				string equipmentProgressionId = cardStateInfo.GetEquipmentProgressionID();
				int maxEquipmentLevel = parentView.equipmentRulesService.GetMaxPossibleEquipmentLevel(equipmentProgressionId);

				cardEquipmentLevelOrg.gameObject.SetActive(true);
				cardEquipmentLevelOrg.SetEquipmentLevel(currentEquipmentLevel);

				// Every button is shown, but only the first GetNumEquipmentSlots items are filled,
				// so equipmentItemOrgs must be at least that long.
				for (int i = 0; i < equipmentButtons.Length; i++)
				{
					equipmentButtons[i].gameObject.SetActive(true);
				}

				bool fullyEquipped = cardStateInfo.FullyEquipped();

				for (int i = 0; i < cardStateInfo.GetNumEquipmentSlots(); i++)
				{
					bool cardHasEquipment = cardStateInfo.HasEquipmentAtSlot(i);
					string equipmentId = parentView.equipmentRulesService.GetEquipmentID(equipmentProgressionId, cardStateInfo.GetEquipmentLevel(), i);
					string currencyId = parentView.equipmentRulesService.GetEquipmentCurrencyName(equipmentProgressionId, cardStateInfo.GetEquipmentLevel(), i);
					EquipmentDefinition equipmentDefinition = parentView.equipmentRulesService.GetEquipmentDefinition(equipmentId);
					bool playerOwnsUpcharge = parentView.playerService.HasInventoryItem(1, currencyId);
					bool canCreateEquipment = parentView.playerService.CanCraftEquipment(equipmentDefinition);
					bool meetsLevelRequirement = cardStateInfo.level >= equipmentDefinition.requiredLevel;

					equipmentItemOrgs[i].Populate(equipmentDefinition, cardHasEquipment, playerOwnsUpcharge, canCreateEquipment, meetsLevelRequirement);
				}

				increaseEquipmentLevelButton.gameObject.SetActive(true);
				int levelForXpValue = parentView.cardRulesService.GetLevelForXP(cardStateInfo.xp);
				levelForXpValue = Mathf.Clamp(levelForXpValue, 0, parentView.playerService.GetMaxCharacterLevel());

				// There are three states. At the progression's maximum the button is disabled with
				// the max text. When every slot is equipped and the character's allowed maximum is
				// above the current level, it is enabled with a badge of 1. Otherwise it is
				// disabled with the required-equipment text.
				if (currentEquipmentLevel >= maxEquipmentLevel)
				{
					increaseEquipmentLevelButton.interactable = false;
					increaseEquipmentLevelButtonBadge.SetValue(0, true);
					increaseEquipmentLevelButtonText.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.EquipmentLevelMax");
				}
				else if (fullyEquipped && (parentView.equipmentRulesService.GetMaxAllowedEquipmentLevelForCharacter(cardStateInfo) > currentEquipmentLevel))
				{
					increaseEquipmentLevelButtonText.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.UpgradeEquipmentLevel");
					increaseEquipmentLevelButton.interactable = true;
					increaseEquipmentLevelButtonBadge.SetValue(1, true);
				}
				else
				{
					increaseEquipmentLevelButton.interactable = false;
					increaseEquipmentLevelButtonBadge.SetValue(0, true);
					increaseEquipmentLevelButtonText.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.UpgradeReqEquipment");
				}
			}
			else
			{
				cardEquipmentLevelOrg.gameObject.SetActive(false);

				for (int i = 0; i < equipmentButtons.Length; i++)
				{
					equipmentButtons[i].gameObject.SetActive(false);
				}

				increaseEquipmentLevelButton.gameObject.SetActive(false);
			}

			// Tags are joined with a comma and space, each looked up under a key built from the
			// tag name.
			for (int i = 0; i < cardDefinitionInfo.tags.Count; i++)
			{
				if (i > 0)
				{
					cardTagsLabel.text += ", ";
				}
				cardTagsLabel.text += LocalizationManager.GetInstance().GetString("kLang_Tag." + cardDefinitionInfo.tags[i]);
			}
		}

		public Button GetFirstEquippableSlotButton()
		{
			// Returns the button of the lowest slot whose item reports owning or being able to
			// craft its equipment, or null if none does or no card state is set.
			if (currentCardStateInfo != null)
			{
				for (int i = 0; i < currentCardStateInfo.GetNumEquipmentSlots(); i++)
				{
					if (equipmentItemOrgs[i].ownsOrCanCraftEquipment == true)
						return equipmentButtons[i];
				}
			}

			return null;
		}
	}
}
