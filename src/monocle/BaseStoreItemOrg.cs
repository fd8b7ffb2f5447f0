/*
 * Base view for one store cell. Populate casts its parameter to StoreItemOrgParams and stores it.
 * It then fills the item image or card portrait and the up-sell and promo labels, calls the
 * subclass's PopulateCosts, and calls UpdateItem to write the localized name. Awake hides the
 * optional labels and badge first, so a cell shows only what Populate turns on. For items with a
 * free ticket, OnTimer is subscribed to the time service tick and reruns UpdateItem on each tick
 * until OnDisable removes it. A deep-link ID equal to the item's productID opens the purchase flow
 * through OnButton at the end of Populate.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;

namespace jalvabex.prirovex.monocle {
public abstract class BaseStoreItemOrg : MonoBehaviour, IStoreItemOrg {
	[SerializeField] public CharacterCarouselItem characterCarouselItem;
	[SerializeField] public Image itemImage;
    [SerializeField] public TMP_Text nameLabel;
    [SerializeField] public TMP_Text timerLabel;
    [SerializeField] public TMP_Text upSellLabel;
    [SerializeField] public ButtonBadgeOrg buttonBadge;
	[SerializeField] public ButtonBadgeOrg quantityBadge;
    [SerializeField] public Image promoBkg;
    [SerializeField] public TMP_Text promoText;
    [SerializeField] public TMP_Text price;
    [SerializeField] public Image currency;
    [SerializeField] public Image equipmentNeededBadge;

    /// <summary>
    /// Set from the parameters in Populate; the deep-link check at the end of Populate compares its
    /// productID.
    /// </summary>
    public StoreDefinitionInfo sdi { get; set; }

    protected StoreItemOrgParams parameters;
    /// <summary>
    /// Keeps OnTimer from being added to the tick event twice when Populate runs again on a
    /// subscribed cell; OnDisable clears it.
    /// </summary>
    protected bool timerIsOn;
    
    protected UnityEngine.Sprite currencyIcon;

    protected abstract void PopulateCosts();

    /// <summary>
    /// Each of these widgets is null-checked here, so a prefab may leave them unassigned when it
    /// wakes; Populate then shows only those the item needs.
    /// </summary>
    public void Awake() {
        if (this.timerLabel != null)
            this.timerLabel.gameObject.SetActive(false);
        if (this.upSellLabel != null)
            this.upSellLabel.gameObject.SetActive(false);
        if (this.buttonBadge != null)
            this.buttonBadge.gameObject.SetActive(false);
        if (this.promoBkg != null)
            this.promoBkg.gameObject.SetActive(false);
        if (this.promoText != null)
            this.promoText.gameObject.SetActive(false);
	}

    public virtual void Populate(IViewOrganizerParameter p) {
        // The cast throws for any other parameter type; the stored parameters are read later by
        // UpdateItem, OnButton, OnTimer and OnDisable.
        this.parameters = (StoreItemOrgParams)p;
        this.sdi = parameters.storeDefinitionInfo;

        // Subscribes once per enabled period, because timerIsOn stays true until OnDisable
        // unsubscribes. timerLabel must be assigned for items that have a free ticket.
        if (parameters.storeDefinitionInfo.freeTicket != null && !this.timerIsOn) {
            this.timerIsOn = true;
            this.parameters.timeService.s.tick += OnTimer;
            this.timerLabel.gameObject.SetActive(true);
        }

        if (this.upSellLabel != null && !string.IsNullOrEmpty(parameters.storeDefinitionInfo.itemUpSellDescription)) {
            this.upSellLabel.text = LocalizationManager.GetInstance().GetString(parameters.storeDefinitionInfo.itemUpSellDescription);
            // A placeholder means the string needs a quantity. It comes from the first item of the
            // first loot-table row: an itemQuantity of 5 is passed as "5", and any missing or
            // empty level leaves 0.
            if (upSellLabel.text.Contains("{0}")) {
                int qty = 0;
                if (parameters.storeDefinitionInfo.lootTable != null && parameters.storeDefinitionInfo.lootTable.entries != null &&
                     parameters.storeDefinitionInfo.lootTable.entries.Count > 0 && parameters.storeDefinitionInfo.lootTable.entries[0] != null &&
                    parameters.storeDefinitionInfo.lootTable.entries[0].Count > 0) {
                    qty = parameters.storeDefinitionInfo.lootTable.entries[0][0].itemQuantity;
                }
                this.upSellLabel.text = LocalizationManager.GetInstance().GetString(parameters.storeDefinitionInfo.itemUpSellDescription, qty.ToString());
            }
            this.upSellLabel.gameObject.SetActive(true);
        }
        
        bool itemNameIsForCard = MonocleGameConstants.ItemIsCard(parameters.storeDefinitionInfo.itemName);
        bool itemNameIsForShard = MonocleGameConstants.ItemIsShard(parameters.storeDefinitionInfo.itemName);
        CardDefinitionInfo cdi = null;

        // Card and shard items show a character portrait instead of the flat image, so
        // characterCarouselItem must be assigned for them. If both tests matched, the shard parse
        // runs second and its card id is the one used.
        if(itemNameIsForCard || itemNameIsForShard){
            string cardId = string.Empty;
            if (itemNameIsForCard) {
                cardId = MonocleGameConstants.GetCardIdFromCardItemName(parameters.storeDefinitionInfo.itemName);
            }
            if (itemNameIsForShard) {
                cardId = MonocleGameConstants.GetCardIdFromShardItemName(parameters.storeDefinitionInfo.itemName);
            }
            cdi = parameters.cardDefinitionService.GetCardDefinition(cardId);
            characterCarouselItem.SetCardStateInfo(parameters.assetsMgtService, parameters.cardRulesService, parameters.equipmentRulesService, cdi, null, 0, itemNameIsForShard, true, false);
			characterCarouselItem.gameObject.SetActive(true);
			itemImage.gameObject.SetActive(false);
            if (this.equipmentNeededBadge != null) { this.equipmentNeededBadge.gameObject.SetActive(false); }
        }
        else {
            Sprite itemSprite = null;
	    	string assetBundleName = parameters.storeDefinitionInfo.itemImageBundle;
            // With a bundle name, the sprite is loaded from that bundle; without one, the asset
            // name is looked up as an icon. A null result keeps whatever sprite the image already
            // had.
            if (!string.IsNullOrEmpty(assetBundleName)) {
                itemSprite = parameters.assetsMgtService.GetAsset<Sprite>(parameters.storeDefinitionInfo.itemImageAsset, assetBundleName);
            } else {
                itemSprite = parameters.assetsMgtService.GetIcon(parameters.storeDefinitionInfo.itemImageAsset);
            }

            if (itemSprite != null) { this.itemImage.sprite = itemSprite; }
            if (this.characterCarouselItem != null) { this.characterCarouselItem.gameObject.SetActive(false); }
            this.itemImage.gameObject.SetActive(true);

			// The badge shows only when the player service reports that the player needs this item
			// as equipment.
			if (this.equipmentNeededBadge != null) { this.equipmentNeededBadge.gameObject.SetActive(parameters.playerService.DoesPlayerNeedEquipment(parameters.storeDefinitionInfo.itemName)); }
        }

        // Check for new/limitedtime/extra label
        if (!String.IsNullOrEmpty(parameters.storeDefinitionInfo.itemPromoText)) {
            this.promoBkg.gameObject.SetActive(true);
            this.promoText.gameObject.SetActive(true);
            this.promoText.text = LocalizationManager.GetInstance().GetString(parameters.storeDefinitionInfo.itemPromoText);
        }

        // Costs are filled first, then the name through UpdateItem. Only once the cell is complete
        // can a matching deep link start the purchase flow.
        PopulateCosts();
        UpdateItem();

        // The deep-link ID must equal productID exactly; an empty ID never triggers OnButton.
        if (!String.IsNullOrEmpty(parameters.deepLinkItemID) && sdi.productID.Equals(parameters.deepLinkItemID)) {
            OnButton();
        }
    }

    protected virtual void UpdateItem() {
		
		// When the player should not see the item, nothing is written and the label keeps its
		// previous text.
		if (this.parameters.playerService.ShouldPlayerSeeStoreItem(this.parameters.storeDefinitionInfo)) {
			if (MonocleGameConstants.ItemIsShard(this.parameters.storeDefinitionInfo.itemName) || MonocleGameConstants.ItemIsCard(this.parameters.storeDefinitionInfo.itemName)) {
                // For card and shard names, the card id is the second colon-separated token, so
                // "X:abc" gives "abc"; the name needs at least one colon.
                var tokens = this.parameters.storeDefinitionInfo.itemName.Split(':');
                var cardID = tokens[1];
                var cdi = this.parameters.cardDefinitionService.GetCardDefinition(cardID);
                this.nameLabel.text = "<b>" + LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName()) + "</b>";
            }
			else if(this.parameters.storeDefinitionInfo.itemName.StartsWith("kLang")) {
                 this.nameLabel.text = "<b>" + LocalizationManager.GetInstance().GetString(this.parameters.storeDefinitionInfo.itemName) + "</b>";
            }
			else {
                this.nameLabel.text = "<b>" + LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + parameters.storeDefinitionInfo.itemName) + "</b>";
            }
		}
    }

    /// <summary>
    /// Price text and currency icon are toggled together, so one never shows without the other.
    /// </summary>
    protected void ShowPriceGroup(bool v) {
        this.price.gameObject.SetActive(v);
        this.currency.gameObject.SetActive(v);
    }

    /// <summary>
    /// Changes only the alpha of the active Image and UI Text components under this object and
    /// keeps their RGB. For example, 0.5 makes them half transparent; TMP_Text labels are not of
    /// type Text and stay as they are.
    /// </summary>
    public void Saturate(float a) {
        var imgs = this.GetComponentsInChildren<Image>();
        for (int i = 0; i < imgs.Length; i++) {
            var c = imgs[i].color;
            c.a = a;
            imgs[i].color = c;
        }
        var texts = this.GetComponentsInChildren<Text>();
        for (int i = 0; i < texts.Length; i++) {
            var c = texts[i].color;
            c.a = a;
            texts[i].color = c;
        }
    }

    /// <summary>
    /// Unsubscribes only if Populate subscribed and parameters exist, so the tick no longer updates
    /// a disabled cell; updates resume only after another Populate.
    /// </summary>
    public void OnDisable() {
        if (this.timerIsOn && this.parameters != null) {
            this.parameters.timeService.s.tick -= OnTimer;
            this.timerIsOn = false;
        }
    }

    /// <summary>
    /// Without an OnPurchaseItem callback the tap does nothing. The details parameters carry only
    /// the asset service, the store info and the two rules services.
    /// </summary>
    public virtual void OnButton() {
        if (this.parameters != null && this.parameters.OnPurchaseItem != null) {
			StoreItemDetailsOrgParams storeItemDetailsOrgParams = new StoreItemDetailsOrgParams();
			storeItemDetailsOrgParams.assetsMgtService = this.parameters.assetsMgtService;
			storeItemDetailsOrgParams.storeInfo = this.parameters.storeDefinitionInfo;
			storeItemDetailsOrgParams.cardRulesService = this.parameters.cardRulesService;
            storeItemDetailsOrgParams.equipmentRulesService = this.parameters.equipmentRulesService;
			this.parameters.OnPurchaseItem(storeItemDetailsOrgParams);
        }
    }

    /// <summary>
    /// Tick handler that refreshes the name through UpdateItem once the cell has parameters.
    /// </summary>
    public void OnTimer() {
        if (this.parameters != null) {
            this.UpdateItem();
        }
    }
}

}
