/*
 * Confirmation dialog for a real-money purchase. Populate casts its parameter and fills the title,
 * name, quantity, currency group and image. PopulateCosts then writes the localized store price on
 * the button. Cancel and purchase both hide the dialog before calling the matching callback from
 * the parameters.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;
using AssetBundles;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle {
/// <summary>
/// Built by the caller and passed to Populate. OnPurchaseItem and cancelCallback are invoked
/// without a null check, so both must be set.
/// </summary>
public class ConfirmIAPPurchaseOrgParams : IViewOrganizerParameter {
    public MonocleAssetsManagementService assetsMgtService;
    public StoreDefinitionInfo storeDefinitionInfo;
    public SharedLootService lootService;
    public CardDefinitionService cardDefinitionService;
    public PlayerService playerService;
    public jalvabex.prirovex.sharedcomponents.core.TimeService timeService;
    public StorePurchasingService storePurchasingService;

    public Action<StoreDefinitionInfo> OnPurchaseItem;
    public Action cancelCallback;
    public Action<string> OnStoreRewardItemClicked;
}

public class ConfirmIAPPurchaseOrg : MonoBehaviour, IViewOrganizer {
	[SerializeField] private TMPro.TMP_Text titleLabel;
	[SerializeField] private TMPro.TMP_Text itemName;
	[SerializeField] private TMPro.TMP_Text itemQuantity;
	[SerializeField] private UnityEngine.UI.Image itemImage;
	[SerializeField] private CurrencyGroupOrg ccyOrg;
	[SerializeField] private UnityEngine.UI.Button purchaseButton;
	[SerializeField] private TMPro.TMP_Text purchaseButtonText;

	protected ConfirmIAPPurchaseOrgParams orgParams;

	public void Populate(IViewOrganizerParameter p) {
		this.orgParams = (ConfirmIAPPurchaseOrgParams)p;
		this.titleLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Purchase");
        itemName.text = LocalizationManager.GetInstance().GetString(this.orgParams.storeDefinitionInfo.itemName);
        // Each parsed loot entry overwrites the quantity text and currency group, so only the last
        // entry shows, and an empty table leaves both unchanged. N0 groups digits: 1500 shows as
        // 1,500 in an English culture.
        this.orgParams.lootService.ParseTable(this.orgParams.storeDefinitionInfo.lootTable).ForEach(item =>
        {
            itemQuantity.text = "Quantity: " + item.itemQuantity.ToString("N0");
            UpdateCurrencyGroup(ccyOrg, item.itemName, false);
            Debug.Log("name " + item.itemName);
		});

		if (!string.IsNullOrEmpty(this.orgParams.storeDefinitionInfo.itemImageBundle)) {
			string assetPackName = string.Empty;
			// Uses the bundle already in memory. If the bundle has not been loaded, itemBundle may
			// be null and no sprite is set.
			var itemBundle = AssetBundleManager.GetLoadedAssetBundle(this.orgParams.storeDefinitionInfo.itemImageBundle, out assetPackName);
			// LoadAsset with typeof(Sprite) gives null when no sprite of that name is in the
			// bundle, which leads to the error log below.
			Sprite itemSprite = itemBundle != null ? itemBundle.m_AssetBundle.LoadAsset(this.orgParams.storeDefinitionInfo.itemImageAsset, typeof(Sprite)) as Sprite : null;
			if (itemSprite != null) {
				this.itemImage.sprite = itemSprite;
			} else {
                Debug.LogError("Failed to find asset " + this.orgParams.storeDefinitionInfo.itemImageAsset + " for store item");
			}
		}

        this.ccyOrg.gameObject.SetActive(true);

		PopulateCosts();
	}

	protected void UpdateCurrencyGroup(CurrencyGroupOrg v, string currencyId, bool showButton) {
		if (v != null) {
            var p2 = new CurrencyGroupOrgParams(); 
            p2.assetsMgtService = this.orgParams.assetsMgtService;
            p2.playerService = this.orgParams.playerService;
            p2.currencyId = currencyId;
            p2.showBuyButton = showButton;
            v.Populate(p2);
		}
	}

	protected void PopulateCosts() {
		// The price comes from the purchasing service's product for productID; a missing product
		// or metadata leaves the button text as it was.
		Product product = this.orgParams.storePurchasingService.GetProductByProductID(this.orgParams.storeDefinitionInfo.productID);
		var formattedCost = product?.metadata?.localizedPriceString;
		if (formattedCost != null) {
			this.purchaseButtonText.text = formattedCost;
		}
	}

	public void OnCancelButton() {
		AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
		this.gameObject.SetActive(false);
		// The dialog hides before the callback runs, so the callback can open another view.
		this.orgParams.cancelCallback();
	}

	public void OnPurchase() {
		AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
		this.gameObject.SetActive(false);
		this.orgParams.OnPurchaseItem(this.orgParams.storeDefinitionInfo);
	}
}

}
