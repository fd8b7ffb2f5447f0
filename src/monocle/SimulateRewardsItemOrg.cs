/*
 * Shows one reward slot: an item icon, a quantity, a shard overlay, a badge for items the player
 * needs equipment for, and a found-count for the item the player is searching for. Populate with a
 * null item name blanks the slot. Otherwise it stores the item name and callback that
 * OnItemSelected passes back when the slot is tapped.
 */
using UnityEngine;
using UnityEngine.UI; 
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;

namespace jalvabex.prirovex.monocle { 
	/// <summary>
	/// When itemQuantityString is non-empty it is shown instead of itemQuantity; a negative
	/// itemQuantity shows no number.
	/// </summary>
	public class RewardsItemOrgParams : IViewOrganizerParameter {
		public MonocleAssetsManagementService assetsMgtService;

		public CardDefinitionService cardDefinitionService;
		public PlayerService playerService;

		public string itemName;
		public int itemQuantity;
		public string itemQuantityString;

		public System.Action<string> buttonCallback;
		public bool showFindPanel;
	}

	public class SimulateRewardsItemOrg : MonoBehaviour, IViewOrganizer {

		[SerializeField]
		private Image iconImage;
		[SerializeField]	
		private Image shardOverlayImage;

		[SerializeField]
		private CollectionCardStarOrg collectionCardStarOrg;
	
		[SerializeField]
		private TMP_Text iconQtyText;

		[SerializeField] 
		private Image findBackground;

		[SerializeField]
		private TextMeshProUGUI findText;

		[SerializeField]
		private GameObject foreground;

		[SerializeField]
		private GameObject findPanel;

		[SerializeField]
		private Image needsEquipmentBadge;

		private string currentItemName;

		private System.Action<string> onButtonCallback;
		private int currentInventoryShardQty;

		protected RewardsItemOrgParams parameters;

		public void Populate(IViewOrganizerParameter p) {
			parameters = (RewardsItemOrgParams) p;
			// An empty slot hides every optional part and returns early, leaving the item name and
			// callback stored by any earlier Populate.
			if(parameters.itemName == null) {
				if(iconImage != null) {
					iconImage.gameObject.SetActive(false);
				}

				if(shardOverlayImage != null) {
					shardOverlayImage.gameObject.SetActive(false);
				}

				if(iconQtyText != null) {
					iconQtyText.gameObject.SetActive(false);
				}

				if (findText != null) {
					findText.gameObject.SetActive(false);
				}
					
				if (findPanel != null) {
					findPanel.gameObject.SetActive(false);
				}

				if(foreground != null) {
					foreground.gameObject.SetActive(false);
				}

				if(collectionCardStarOrg != null) {
					collectionCardStarOrg.gameObject.SetActive(false);
				}

				if(needsEquipmentBadge != null) {
					needsEquipmentBadge.gameObject.SetActive(false);
				}
				return;
			}

			if (findPanel != null) {
				findPanel.gameObject.SetActive(parameters.showFindPanel);
			}
				
			
			onButtonCallback = parameters.buttonCallback;
			currentItemName = parameters.itemName;

			string findItem = parameters.playerService.GetFindItemData();
			int findItemsQty = -1;
			// Only the item currently being searched for shows progress, as the owned amount over
			// the target, for example "3/10 Found".
			if (!string.IsNullOrEmpty (findItem) && findItem.Equals (currentItemName)) {
				findItemsQty = parameters.playerService.GetAmount (currentItemName);
				findBackground.gameObject.SetActive (true);
				findText.text = findItemsQty + "/" + parameters.playerService.GetFindItemQuantity() + " Found";
			} 
				

			MonocleAssetInfo monocleAssetInfo;
			Sprite spriteForItem = parameters.assetsMgtService.GetIcon(currentItemName, out monocleAssetInfo);
			if(spriteForItem != null) {
				iconImage.sprite = spriteForItem;
			}
			// Shard items get the overlay; the star display is hidden in both branches.
			if(monocleAssetInfo.isShard) {
				if(collectionCardStarOrg != null) {
					collectionCardStarOrg.gameObject.SetActive(false);
				}
				shardOverlayImage.gameObject.SetActive(true);
			} else {
				if(collectionCardStarOrg != null) {
					collectionCardStarOrg.gameObject.SetActive(false);
				}
				shardOverlayImage.gameObject.SetActive(false);
			}

			// show needs equipment badge if the player needs to acquire more cores to upgrade this item
			if(needsEquipmentBadge != null) {
				needsEquipmentBadge.gameObject.SetActive(parameters.playerService.DoesPlayerNeedEquipment(currentItemName));
			}

			// The quantity text falls back from itemQuantityString to the formatted itemQuantity.
			// Zero still shows, while -1 leaves the text blank.
			if(!string.IsNullOrEmpty(parameters.itemQuantityString)) {
				iconQtyText.text = parameters.itemQuantityString;
			} else {
				if(parameters.itemQuantity >= 0) {
					iconQtyText.text = MonocleGameConstants.FormatLargeNumberWithUnits(parameters.itemQuantity);
				} else {
					iconQtyText.text = string.Empty;
				}
			}

		}

		public void OnItemSelected() {
			if(onButtonCallback != null) {
				onButtonCallback.Invoke(currentItemName);
			}
		}
	}
}
