/*
 * Shows one reward in a store item: its icon, a star row for cards or an overlay for shards, an
 * optional badge and a quantity string. Pressing the item passes the stored item name back to the
 * caller's callback.
 */
using TMPro;
using System;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine;
using Vectrosity;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class StoreRewardsItemOrg : MonoBehaviour
	{
		[SerializeField]
		private Image iconImage;

		[SerializeField]
		private Image shardOverlayImage;

		[SerializeField]
		private CollectionCardStarOrg collectionCardStarOrg;

		[SerializeField]
		private TMP_Text iconQtyText;

		[SerializeField]
		private Image badgeImage;

		private LootTableEntryInfo currentLootTableEntryInfo;

		private InventoryInfo currentInventoryInfo;

		private string currentItemName;

		private Action<String> onButtonCallback;

		private int currentInventoryShardQty;

		/// <summary>
		/// The asset info returned with the icon decides the overlay: cards show the star row at
		/// their first evolution level, shards show the shard overlay, and anything else hides
		/// both. If no sprite is found, the image keeps the sprite it had before.
		/// </summary>
		public void PopulateByInventoryItemName(MonocleAssetsManagementService assetsMgtService, string itemName, string quantityString, bool shouldBadge, Action<String> buttonCallback)
		{
			this.onButtonCallback = buttonCallback;
			this.currentItemName = itemName;
			MonocleAssetInfo assetInfo;
			Sprite sprite = assetsMgtService.GetIcon(itemName, out assetInfo);
			if(sprite != null)
			{
				this.iconImage.sprite = sprite;
			}
            if (assetInfo.isCard)
            {
                this.collectionCardStarOrg.gameObject.SetActive(true);
                this.shardOverlayImage.gameObject.SetActive(false);
 
                this.collectionCardStarOrg.SetEvoLevel(assetInfo.cardDefinitionInfo.firstEvoLevel, false);
            }
            else if (assetInfo.isShard)
            {
                this.collectionCardStarOrg.gameObject.SetActive(false);
                this.shardOverlayImage.gameObject.SetActive(true);
            }
            else
            {
                this.collectionCardStarOrg.gameObject.SetActive(false);
                this.shardOverlayImage.gameObject.SetActive(false);
            }
			// The badge image is optional, so a prefab without one skips this step.
			if(this.badgeImage != null)
			{
				this.badgeImage.gameObject.SetActive(shouldBadge);
			}
			this.iconQtyText.text = quantityString;
		}


		/// <summary>
		/// Does nothing until a populate call has stored a callback.
		/// </summary>
		public void OnItemButton()
		{
			if(this.onButtonCallback != null)
			{
				this.onButtonCallback(this.currentItemName);
			}
		}
	}

}
