/*
 * Shows one crafting material. Populate stores the material definition, the required amount and
 * the click callback, then sets the icon and an owned/required label that is red when short and
 * green otherwise. It also hides the quantity box when the item is equipped. OnSlotSelected later
 * reports the stored material id and required amount through that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class MandalaMaterialSlotOrg: MonoBehaviour
	{
        #region Inspector Variables
        [SerializeField] private Image materialIcon  = null;
        [SerializeField] private Image findIcon  = null;
        [SerializeField] private TMPro.TMP_Text quantityLabel = null;
        [SerializeField] private GameObject quantityBox = null;
        #endregion

        EquipmentDefinition materialEquipmentDefinition;
        System.Action<string, int> clickCallback;
        int requiredAmount;

        #region Other Methods
        public void Populate(MonocleAssetsManagementService assetsMgtService, EquipmentDefinition materialEquipment, int inventoryQuantity, int required, bool isEquipped, System.Action<string,int> callback)
        {
            clickCallback = callback;
            requiredAmount = required;
            materialEquipmentDefinition = materialEquipment;
            materialIcon.sprite = assetsMgtService.GetAsset<Sprite>(materialEquipmentDefinition.iconName, "icons");
            quantityLabel.text = string.Empty;
            // Example: 1 owned of 3 required gives a gray icon, the find marker and
            // "<color=red>1</color>/3". Equal amounts count as enough, so they show green.
            if (inventoryQuantity < requiredAmount)
            {
                materialIcon.color = Color.gray;
                findIcon.gameObject.SetActive(true);
                quantityLabel.text += "<color=red>";
            }
            else
            {
                materialIcon.color = Color.white;
                findIcon.gameObject.SetActive(false);
                quantityLabel.text += "<color=green>";
            }
            quantityLabel.text += inventoryQuantity + "</color>/" + requiredAmount;
            // The quantity box is shown only when the item is not equipped, matching the
            // isEquipped flag passed down from the crafting panel.
            quantityBox.gameObject.SetActive(!isEquipped);
        }

        public void OnSlotSelected()
        {
            // Before any Populate the callback is null, so this returns without touching the unset
            // definition.
            if (clickCallback != null)
            {
                clickCallback(materialEquipmentDefinition.id, requiredAmount); 
            }
        }
        #endregion
	}
}
