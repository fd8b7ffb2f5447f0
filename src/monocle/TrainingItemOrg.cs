/*
 * Shows one training item tile: either an icon and quantity for a tier, or a blank slot. Populate
 * stores the tier and amount, maps the tier to an item name and loads the icon sprite from an
 * asset bundle that is already loaded. On a bundle error it logs and keeps the previous sprite,
 * but the quantity text is updated in every case.
 */
namespace jalvabex.prirovex.monocle
{
	using UnityEngine;
	using UnityEngine.UI;

	public class TrainingItemOrg : MonoBehaviour
	{
		// Inspector items

		[SerializeField]
		private Image iconImage;

		[SerializeField]
		private TMPro.TMP_Text qtyText;

		// Internal ivars

		public int tierIndex;
		public int amount;

		public Button button;

		public void PopulateEmpty()
		{
			iconImage.gameObject.SetActive(false);
			qtyText.gameObject.SetActive(false);
		}

		public void Populate(PlayerService playerService, int tier, int amt)
		{
			iconImage.gameObject.SetActive(true);
			qtyText.gameObject.SetActive(true);
			tierIndex    = tier;
			amount       = amt;
			string tName = MonocleGameConstants.GetTrainingItemName(tierIndex);

			// Load up the correct icon
			string iconName            = playerService.GetIconNameForInventoryItem(tName);
			string iconAssetBundleName = playerService.GetAssetBundleNameForInventoryItem(tName);
			if (!string.IsNullOrEmpty(iconName))
			{
				string error = string.Empty;
				// Only looks up a bundle that is already loaded; a non-empty error string leaves
				// the icon unchanged.
				AssetBundles.LoadedAssetBundle bundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(iconAssetBundleName, out error);
				if (!string.IsNullOrEmpty(error))
				{
					Debug.LogError("BattleRewardsItemOrg:" + error);
				}
				else
				{
					Sprite icon = bundle.m_AssetBundle.LoadAsset(iconName, typeof(Sprite)) as Sprite;

					if (icon != null)
					{
						iconImage.sprite = icon;
					}
				}
			}

			qtyText.text = amount.ToString();
		}
	}
}
