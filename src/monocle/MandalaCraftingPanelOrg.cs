/*
 * Fills a crafting panel for one equipment definition, using services reached through the parent
 * EquipmentDetailsView. Populate splits the recipe costs into a Gold price and material entries,
 * fills one material slot per non-Gold entry in order, and hides the slots left over. It then
 * writes the boost stats and the localized name and level, and decides which of the equip and
 * craft buttons to show and how to label the craft button. GetEquipButton and GetCraftButton hand
 * out the buttons so a caller can attach click handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class MandalaCraftingPanelOrg: MonoBehaviour
	{
        #region Inspector Variables
        [SerializeField] TMPro.TMP_Text				equipmentLabel					= null;
        [SerializeField] Image						equipmentIcon					= null;
        [SerializeField] TMPro.TMP_Text				equipmentStatsLabel				= null;
        [SerializeField] TMPro.TMP_Text				equipmentStatsValues			= null;
        [SerializeField] Button						equipButton						= null;
        [SerializeField] Button						craftButton						= null;
        [SerializeField] TMPro.TMP_Text				craftButtonLabel				= null;
        [SerializeField] Image						craftButtonCostImage			= null;
        [SerializeField] MandalaMaterialSlotOrg[]	mandalaMaterialSlots			= null;
        #endregion

        #region Event Methods
        public Button GetEquipButton()
        {
            return equipButton;
        }

        public Button GetCraftButton()
        {
            return craftButton;
        }

        public void Populate(EquipmentDetailsView parentView, EquipmentDefinition equipment, int equipmentLevel, bool isEquipped)
        {
            // When the icon name is empty the sprite is left alone, so it keeps whatever a
            // previous Populate set.
            if (!string.IsNullOrEmpty(equipment.iconName))
            {
                equipmentIcon.sprite = parentView.assetsMgtService.GetAsset<Sprite>(equipment.iconName, "icons");	
            }
            // The price stays 0 when there is no Gold cost; when there are several Gold entries,
            // the last one wins.
            int price = 0;
            int mandalaMaterialSlotIndex = 0;

            for(int i = 0; i<equipment.recipeCosts.Count; i++)
            {
                RecipeCostInfo recipeCostInfo = equipment.recipeCosts[i];
                // Example: costs [Gold 50, A 2, B 1] give a price of 50, fill slot 0 with A and
                // slot 1 with B, and the later loop hides slots from index 2 on.
                if (recipeCostInfo.equipmentId.Equals("Gold"))
                {
                    price = recipeCostInfo.quantity;
                }
                else
                {
                    // The slot is reactivated here because an earlier Populate may have hidden it.
                    mandalaMaterialSlots[mandalaMaterialSlotIndex].gameObject.SetActive(true);
                    int materialInventoryQuantity = parentView.playerService.GetEquipmentItemAmount(equipment.recipeCosts[i].equipmentId);
                    int materialRequiredQuantity = equipment.recipeCosts[i].quantity;
                    EquipmentDefinition materialEquipment = parentView.equipmentRulesService.GetEquipmentDefinition(equipment.recipeCosts[i].equipmentId);
                    // The slot gets the parent's OnEquipmentButton, which it later calls with this
                    // material's id and required quantity.
                    mandalaMaterialSlots[mandalaMaterialSlotIndex].Populate(parentView.assetsMgtService, materialEquipment, materialInventoryQuantity, materialRequiredQuantity, isEquipped, parentView.OnEquipmentButton);
                    mandalaMaterialSlotIndex++;
                }
            }

            for(int i = mandalaMaterialSlotIndex; i<mandalaMaterialSlots.Length; i++)
            {
                mandalaMaterialSlots[i].gameObject.SetActive(false);
            }

            // Both fields are built with +=, so they are cleared first; otherwise each repopulate
            // would add more lines to the ones already there.
            equipmentStatsLabel.text = string.Empty;
            equipmentStatsValues.text = string.Empty;
            if (equipment.boosts != null)
            {
                for (int i = 0; i<equipment.boosts.Count; i++)
                {
                    StatBoostDefinition boost = equipment.boosts[i];
                    // Each boost adds one line to the label text and one "+value" line to the
                    // values text, so the two fields line up row by row.
                    equipmentStatsLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat." + boost.stat)+ ":\n";
                    equipmentStatsValues.text += "+" + boost.boost + "\n";
                }
            }
						
			// The converted currency name serves as the item id for the localized name, the
			// findability check and the inventory check below.
			string equipmentItemId = MonocleGameConstants.GetEquipmentCurrencyName(equipment.id);

            equipmentLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + equipmentItemId);
            equipmentLabel.text += "\n" + LocalizationManager.GetInstance().GetString("kLang_CardDetails.EquipmentLevel", new List<string>(){equipmentLevel.ToString()});

            bool equipmentIsCraftable = parentView.playerService.CanCraftEquipment(equipment, true);
            bool equipmentCanBeFound = parentView.playerService.CanBeFound(equipmentItemId);
            // Equipped hides both buttons. Not equipped and holding at least one item shows only
            // Equip. Otherwise only Craft is shown, and it can be clicked when the item is
            // craftable or can be found.
            if (!isEquipped)
            {
                if (parentView.playerService.HasInventoryItem(1, equipmentItemId))
                {
                    equipButton.gameObject.SetActive(true);
                    craftButton.gameObject.SetActive(false);
                }
                else
                {
                    equipButton.gameObject.SetActive(false);
                    craftButton.gameObject.SetActive(true);
                    craftButton.interactable = equipmentIsCraftable || equipmentCanBeFound;
                }
            }
            else
            {
                equipButton.gameObject.SetActive(false);
                craftButton.gameObject.SetActive(false);
            }

            // Craftable gives a white craft label with the price. Neither craftable nor findable
            // gives the same label in gray. Findable but not craftable gives a white find label
            // instead.
            if (equipmentIsCraftable || !equipmentCanBeFound)
            {
				if (equipmentIsCraftable)
				{
					craftButtonLabel.color = Color.white;
				}
				else
				{
					craftButtonLabel.color = Color.gray;
				}
				// The label is the localized craft text, a space, and the Gold price worked out
				// above, for example 50, or 0 when the recipe has no Gold entry.
				craftButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Equipment.craft") + " " + price;
				string iconName = parentView.playerService.GetIconNameForInventoryItem("Gold");
				craftButtonCostImage.sprite = parentView.assetsMgtService.GetIcon(iconName);
			}
			else
			{
				craftButtonLabel.color = Color.white;
				craftButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Equipment.find");
			}
        }
        #endregion
	}
}
