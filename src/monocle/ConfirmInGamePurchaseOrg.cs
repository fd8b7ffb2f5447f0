/*
 * Confirmation dialog for a purchase paid in game currency. Populate clears the card carousel and
 * shows either a card portrait or the item image. For equipment it lists the cards that still need
 * the item, then fills quantity, currency group and icon; PopulateCosts writes the price and
 * currency sprite. Both take the first cost option for today's purchase count. Purchase hides the
 * dialog and forwards the item with the success and error callbacks to OnPurchaseItem.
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
/// The dialog never calls onPurchaseSuccess or onPurchaseError itself; OnPurchase hands both to
/// OnPurchaseItem.
/// </summary>
public class ConfirmInGamePurchaseOrgParams : IViewOrganizerParameter {
    public StoreDefinitionInfo storeDefinitionInfo;
    public MonocleAssetsManagementService assetsMgrService;
    public EquipmentRulesService equipmentRulesService;
    public CardRulesService cardRulesService;
    public SharedLootService lootService;
    public CardDefinitionService cardDefinitionService;
    public PlayerService playerService;
    public jalvabex.prirovex.sharedcomponents.core.TimeService timeService;
    public StorePurchasingService storePurchasingService;

	public Action<StoreDefinitionInfo, Action<StoreDefinitionInfo>, Action<StoreDefinitionInfo>> OnPurchaseItem;
    public Action cancelCallback;
    public Action<string> OnStoreRewardItemClicked;
	public Action<StoreDefinitionInfo> onPurchaseSuccess;
	public Action<StoreDefinitionInfo> onPurchaseError;
}

public class ConfirmInGamePurchaseOrg : MonoBehaviour, IViewOrganizer {
	[SerializeField] public TMPro.TMP_Text titleLabel;
	[SerializeField] public TMPro.TMP_Text itemName;
	[SerializeField] public TMPro.TMP_Text itemQuantity;
	[SerializeField] public UnityEngine.UI.Image itemImage;
    [SerializeField] public CharacterCarouselItem characterCarouselItem;
	[SerializeField] public CurrencyGroupOrg ccyOrg;
	[SerializeField] public UnityEngine.UI.Button purchaseButton;
	[SerializeField] public TMPro.TMP_Text purchaseButtonText;
	[SerializeField] public UnityEngine.UI.Image purchaseCurrency;
	[SerializeField] public CharacterCarouselItem characterCarouselItemPrefab;
	[SerializeField] public GameObject carouselContentParent;
    [SerializeField] public GameObject alsoNeededText;

	protected ConfirmInGamePurchaseOrgParams orgParams;

	public void Populate(IViewOrganizerParameter p) {
		this.orgParams = (ConfirmInGamePurchaseOrgParams)p;
		this.titleLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Purchase");
		// Removes the cards left by an earlier Populate; because Destroy is deferred to frame end,
		// the loop sees a stable childCount.
		for (int i = 0; i < carouselContentParent.transform.childCount; i++) {
			Destroy(carouselContentParent.transform.GetChild(i).gameObject);
		}
		MonocleAssetInfo assetInfo;
		// Besides the sprite, the lookup returns assetInfo, which supplies the card definition for
		// card and shard items.
		Sprite icon = this.orgParams.assetsMgrService.GetIcon(this.orgParams.storeDefinitionInfo.itemImageAsset, out assetInfo);
		bool itemNameIsForCard = MonocleGameConstants.ItemIsCard(this.orgParams.storeDefinitionInfo.itemName);
		bool itemNameIsForShard = MonocleGameConstants.ItemIsShard(this.orgParams.storeDefinitionInfo.itemName);
		// Card and shard items take their name from the card definition and show the portrait, so
		// assetInfo.cardDefinitionInfo must be set for them.
		if(itemNameIsForCard || itemNameIsForShard){
            itemName.text = LocalizationManager.GetInstance().GetString(assetInfo.cardDefinitionInfo.GetLocKeyForName());
			characterCarouselItem.gameObject.SetActive(true);
			itemImage.gameObject.SetActive(false);
			alsoNeededText.SetActive(false);
			characterCarouselItem.SetCardStateInfo(this.orgParams.assetsMgrService, this.orgParams.cardRulesService, this.orgParams.equipmentRulesService, assetInfo.cardDefinitionInfo, null, 0, itemNameIsForShard, false, false);
		}
		else {
            bool itemNameIsForEquipment = MonocleGameConstants.ItemIsEquipment(this.orgParams.storeDefinitionInfo.itemName);
            bool itemNameIsSim = this.orgParams.storeDefinitionInfo.itemName.Equals("SimTicket");
            // Equipment items and the item named SimTicket use the kLang_InventoryItem. key prefix
            // and list the player's cards that need this item. The hint text shows only when that
            // list is non-empty.
            if (itemNameIsForEquipment || itemNameIsSim) {
                this.itemName.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + this.orgParams.storeDefinitionInfo.itemName);
                this.characterCarouselItem.gameObject.SetActive(false);
                this.itemImage.gameObject.SetActive(true);

                var cardsNeedingEquipment = this.orgParams.playerService.GetCardListThatNeedEquipment(this.orgParams.storeDefinitionInfo.itemName);
                alsoNeededText.SetActive(cardsNeedingEquipment != null && cardsNeedingEquipment.Count > 0);

                if (cardsNeedingEquipment != null) {
                    foreach (var cs in cardsNeedingEquipment) {
                        // Each card is parented to the carousel content as it is created and is
                        // shown with its own card state.
                        var card = Instantiate(characterCarouselItemPrefab, this.carouselContentParent.transform);
                        card.transform.localScale = Vector3.one;
                        card.SetCardStateInfo(this.orgParams.assetsMgrService, this.orgParams.cardRulesService, this.orgParams.equipmentRulesService, cs.cardDefinitionInfo, cs, 0, false, false, false);
                    }
                }
            }
            else {
                alsoNeededText.SetActive(false);
			    itemName.text = LocalizationManager.GetInstance().GetString(this.orgParams.storeDefinitionInfo.itemName);
			    this.characterCarouselItem.gameObject.SetActive(false);
				this.itemImage.gameObject.SetActive(true);
            }
		}
		// Each parsed entry overwrites the quantity text, so the last one wins; an empty table
		// leaves it unchanged.
		this.orgParams.lootService.ParseTable(this.orgParams.storeDefinitionInfo.lootTable).ForEach(item =>
		{
			itemQuantity.text = "Quantity: " + item.itemQuantity.ToString("N0");
            Debug.Log("name " + item.itemName);
		});

		// Cost options depend on how many of this item the player bought today. Only index 0 is
		// used, so at least one option must exist.
		var costOptions = this.orgParams.storeDefinitionInfo.GetCostOptions(this.orgParams.playerService.GetAmountPurchasedToday(this.orgParams.storeDefinitionInfo));
        UpdateCurrencyGroup(ccyOrg, costOptions[0].currency, false);

        // The icon is applied after the branches for every item type, including card items whose
        // image is hidden.
        if (icon != null) {
            this.itemImage.sprite = icon;
        } else {
            Debug.LogError("Failed to find asset " + this.orgParams.storeDefinitionInfo.itemImageAsset + " for store item");
        }

        this.ccyOrg.gameObject.SetActive(true);

		PopulateCosts();
	}

	protected void UpdateCurrencyGroup(CurrencyGroupOrg v, string currencyId, bool showButton) {
		if (v != null) {
            var p2 = new CurrencyGroupOrgParams();
            p2.assetsMgtService = this.orgParams.assetsMgrService;
            p2.playerService = this.orgParams.playerService;
            p2.currencyId = currencyId;
            p2.showBuyButton = showButton;
			v.Populate(p2);
		}
	}

	protected void PopulateCosts() {
		// Recomputes the same options as Populate. The quantity is digit-grouped, so 2500 shows as
		// 2,500 in an English culture.
		var costOptions = this.orgParams.storeDefinitionInfo.GetCostOptions(this.orgParams.playerService.GetAmountPurchasedToday(this.orgParams.storeDefinitionInfo));
		this.purchaseButtonText.text = costOptions[0].quantity.ToString("N0");
		if (this.purchaseCurrency != null) {
			string assetPackName = string.Empty;
			// Only a bundle that is already loaded is searched; nothing is loaded here.
			var curr = AssetBundleManager.GetLoadedAssetBundle(this.orgParams.playerService.GetAssetBundleNameForInventoryItem(costOptions[0].currency), out assetPackName);
			var currIconName = this.orgParams.playerService.GetIconNameForInventoryItem(costOptions[0].currency);

			// Without a loaded bundle or an icon name, the currency sprite keeps its previous value.
			if (curr != null && !String.IsNullOrEmpty(currIconName)) {
				Sprite currSprite = curr.m_AssetBundle.LoadAsset(currIconName, typeof(Sprite)) as Sprite;
				this.purchaseCurrency.sprite = currSprite;
			}
		}

	}

	public void OnCancelButton() {
		AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
        this.gameObject.SetActive(false);
        // The dialog hides first, and a missing callback is skipped.
        if (this.orgParams.cancelCallback != null) {
            this.orgParams.cancelCallback();
        }
	}

	public void OnPurchase() {
		AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
		this.gameObject.SetActive(false);
		// Without OnPurchaseItem the dialog only closes.
		if (this.orgParams.OnPurchaseItem != null) {
			this.orgParams.OnPurchaseItem(this.orgParams.storeDefinitionInfo, this.orgParams.onPurchaseSuccess, this.orgParams.onPurchaseError);
		}
	}
}

}
