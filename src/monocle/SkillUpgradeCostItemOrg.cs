/*
 * Shows one upgrade cost as an item icon plus an owned/required count, green when enough is owned
 * and red otherwise. The icon comes from an asset bundle that must already be loaded. The cost's
 * currency is kept as the item id, so a button press can report it through onButtonCallback.
 */
using TMPro;
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class SkillUpgradeCostItemOrg : MonoBehaviour
    {
        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private TMP_Text qtyText;

        public System.Action<string> onButtonCallback;
        /// <summary>
        /// Set on each Populate; reported by OnCostItemButton.
        /// </summary>
        private string itemID;

        public void Populate(PlayerService playerService, CostOptionInfo costOptionInfo, int inventoryAmount)
        {
            itemID = costOptionInfo.currency;
            string itemIconName = playerService.GetIconNameForInventoryItem(costOptionInfo.currency);
            string itemIconBundleName = playerService.GetAssetBundleNameForInventoryItem(costOptionInfo.currency);
            // With no icon name the icon is left as it was, which may be a sprite from an earlier
            // use of this slot.
            if (!string.IsNullOrEmpty(itemIconName))
            {
                string errorMessage = string.Empty;

                // Reference the Asset Bundle that we will be loading Asset From.
                AssetBundles.LoadedAssetBundle assetBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(itemIconBundleName, out errorMessage);
                
                // A non-empty error message means the bundle was not available; it is logged and
                // the icon is left unchanged.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    Debug.LogError("SkillUpgradeCostItemOrg:" + errorMessage);
                }
                else 
                {
                    // Load our Asset based on its Name, and the Type of Asset that he is
                    Sprite itemIcon = assetBundle.m_AssetBundle.LoadAsset(itemIconName, typeof(Sprite)) as Sprite;
                    // A missing sprite of that name also leaves the previous icon in place.
                    if (itemIcon != null)
                    {
                        iconImage.sprite = itemIcon;
                    }
                }
            }

            // Owning 3 of 5 gives "<color=red>3</color>/5"; owning 5 or more turns the count
            // green.
            string qtyColored = "<color=red>";
            if(inventoryAmount >= costOptionInfo.quantity)
            {
                qtyColored = "<color=green>";
            }
            qtyText.text = qtyColored + inventoryAmount.ToString() + "</color>/" + costOptionInfo.quantity.ToString();
        }

        /// <summary>
        /// Does nothing when no callback has been assigned.
        /// </summary>
        public void OnCostItemButton()
        {
            if(onButtonCallback != null)
            {
                onButtonCallback(itemID);
            }
        }
    }
}
