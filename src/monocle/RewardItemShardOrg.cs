/*
 * Extends the item display with shard progress. After the base fill, shard items swap the plain
 * icon for a character headshot, and the quantity text and progress bar show progress toward the
 * next level. When the required total is zero or less, the panel shows a maximum-level text and a
 * full bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class RewardItemShardOrg : RewardItemOrg
	{
		#region UI
		[SerializeField]
		private ProgressBarHandler progressBar;

		[SerializeField]
		private HeadshotImage characterHeadshotImage;

		#endregion

		#region Public

		/// <summary>
		/// Overloads the base Populate and replaces the quantity text the base sets.
		/// </summary>
		public void Populate(Sprite sprite, InventoryInfo inventoryInfo, int totalToNextLevel)
		{
			// call base pupulate first to set the sprite, inventory, and split
			base.Populate(sprite, inventoryInfo);

			bool isShard = MonocleGameConstants.ItemIsShard(inventoryInfo.itemName);
			itemImage.gameObject.SetActive(!isShard);
			characterHeadshotImage.gameObject.SetActive(isShard);
			if (isShard && sprite != null)
			{
				characterHeadshotImage.sprite = sprite;
			}

			string outputText = string.Empty;
			if (totalToNextLevel > 0)
			{
				List<string> arguments = new List<string>() { inventoryInfo.itemQuantity.ToString(), totalToNextLevel.ToString() };
				outputText = LocalizationManager.GetInstance().GetString("KLang_RewardRoom.ShardQuantity", arguments);
				// Example: 3 of 10 gives 0.3, and 12 of 10 clamps to 1.
				progressBar.value = Mathf.Clamp01((float)inventoryInfo.itemQuantity / (float)totalToNextLevel);
			}
			else
			{
				outputText = LocalizationManager.GetInstance().GetString("KLang_RewardRoom.ShardQuantityMax", inventoryInfo.itemQuantity.ToString());
				progressBar.value = 1.0f;
			}

			quantityText.text = outputText;

		}

		/// <summary>
		/// Each activation clears the panel, so Populate has to be called after the panel is
		/// enabled.
		/// </summary>
		private void OnEnable()
		{
			Reset();
		}
		#endregion
	}
}
