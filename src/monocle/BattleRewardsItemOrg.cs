/*
 * Populate must run before OnItemButton. It stores the name, quantity, callback and tooltip that a
 * later tap reads, and it fills the icon from the assets service and the quantity label.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// One reward slot: the item's icon and quantity. A tap reports the item name, and shows the
	/// tooltip when one is given.
	/// </summary>
	public class BattleRewardsItemOrg : MonoBehaviour
	{
		[SerializeField] private Image iconImage;
		[SerializeField] private TMP_Text quantityText;

		private string itemName;
		private int itemQuantity;
		private Action<string> buttonCallback;
		private BattleRewardsItemTooltipOrg tooltipOrg;

		public void Populate(MonocleAssetsManagementService assetsMgtService, PlayerService playerService, string itemName, int itemQuantity, Action<string> buttonCallback, BattleRewardsItemTooltipOrg tooltipOrg)
		{
			this.itemName = itemName;
			this.itemQuantity = itemQuantity;
			this.buttonCallback = buttonCallback;
			this.tooltipOrg = tooltipOrg;

			if (iconImage != null)
			{
				iconImage.sprite = assetsMgtService.GetIcon(itemName);
			}
			if (quantityText != null)
			{
				// The label shows this unit-formatted text, while the tooltip opened by a tap gets
				// the plain ToString of the same count.
				quantityText.text = MonocleGameConstants.FormatLargeNumberWithUnits(itemQuantity);
			}
		}

		public void OnItemButton()
		{
			if (tooltipOrg != null)
			{
				// The tooltip is shown before the callback runs. Its title and description keys
				// are built by adding the item name to the two localization key stems, and the
				// fourth argument is always empty.
				tooltipOrg.ShowTooltip(iconImage == null ? null : iconImage.sprite,
					itemQuantity.ToString(),
					LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + itemName),
					string.Empty,
					LocalizationManager.GetInstance().GetString("kLang_InventoryItem_Desc." + itemName));
			}
			if (buttonCallback != null)
			{
				buttonCallback(itemName);
			}
		}
	}
}
