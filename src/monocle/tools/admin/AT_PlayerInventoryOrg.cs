/*
 * Shows one inventory row. The quantity is formatted through FormatLargeNumber, and the icon is
 * replaced only when a sprite is passed, so a null sprite leaves the prototype's image in place.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_PlayerInventoryOrg : MonoBehaviour
    {
        [SerializeField]
        Image iconImage;
        [SerializeField]
        TMP_Text quantityText;
        [SerializeField]
        TMP_Text itemNameText;

        int currentInventoryShardQty = 0;

        public void Populate(string itemName, int quantity, Sprite sprite = null)
        {
			if (sprite != null)
			{
                iconImage.sprite = sprite;
			}
            quantityText.text = MonocleGameConstants.FormatLargeNumber(quantity);
			itemNameText.SetText(itemName);
        }
    }
}
