/*
 * Shows one awarded inventory item as an icon with a quantity. Populate fills the image and a
 * unit-formatted quantity and hides the inventory overlay; Reset blanks the image and puts
 * placeholder text in the quantity.
 */
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class RewardItemOrg : MonoBehaviour
	{
		#region UI
		[SerializeField]
		protected Image inventoryOverlay;

		[SerializeField]
		protected Image itemImage;

		[SerializeField]
		protected TMPro.TextMeshProUGUI quantityText;

		#endregion

		#region Public
		public virtual void Populate(Sprite sprite, InventoryInfo inventoryInfo)
		{
			itemImage.sprite = sprite;
			inventoryOverlay.gameObject.SetActive(false);
			quantityText.text = MonocleGameConstants.FormatLargeNumberWithUnits(inventoryInfo.itemQuantity);
		}

		public virtual void Reset()
		{
			inventoryOverlay.gameObject.SetActive(false);
			itemImage.sprite = null;
			quantityText.text = "<NULL>";
		}
		#endregion
	}
}
