/*
 * Shows one currency: its localized name, the player's formatted amount, its icon and an optional
 * buy button, all filled by Populate from CurrencyGroupOrgParams. RefreshValue rewrites only the
 * amount. OnBuyButton calls the callback stored by Populate.
 */
using System;
using UnityEngine;
using TMPro;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle {
public class CurrencyGroupOrgParams : IViewOrganizerParameter {
    public MonocleAssetsManagementService assetsMgtService;
    public PlayerService playerService;
    public string currencyId;
    public bool showBuyButton;
    public Action buyButtonCallback;
}

public class CurrencyGroupOrg : MonoBehaviour, IViewOrganizer {
	[SerializeField] private GameObject background;
	[SerializeField] private UnityEngine.UI.Image icon;
	[SerializeField] private TMPro.TMP_Text label;
	[SerializeField] private TMPro.TMP_Text value;
	[SerializeField] private UnityEngine.UI.Button buyButton;

	protected CurrencyGroupOrgParams ccyOrgParams;

	protected System.Action onBuyButtonCallback;

	public void Populate(IViewOrganizerParameter parameter) {
        this.ccyOrgParams = (CurrencyGroupOrgParams)parameter;
        // A null parameter leaves every widget and the stored callback unchanged; each widget is
        // also optional.
        if (this.ccyOrgParams != null) {
            if (this.label != null) {
                this.label.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + this.ccyOrgParams.currencyId);
            }
            if (this.value != null) {
                this.value.text = this.ccyOrgParams.playerService.GetFormattedAmount(this.ccyOrgParams.currencyId);
            }
            if (this.buyButton != null) {
                // Visibility follows showBuyButton alone; the callback is stored separately and
                // may be null.
                this.buyButton.gameObject.SetActive(this.ccyOrgParams.showBuyButton );
            }
            if (this.icon != null) {
                this.icon.sprite = this.ccyOrgParams.assetsMgtService.GetIcon(this.ccyOrgParams.currencyId);
            }

            this.onBuyButtonCallback = ccyOrgParams.buyButtonCallback;
        }
	}

	/// <summary>
	/// Needs an earlier Populate, because it reads currencyId and playerService from the stored
	/// parameters.
	/// </summary>
	public void RefreshValue() {
		if (this.value != null) {
            this.value.text = this.ccyOrgParams.playerService.GetFormattedAmount(ccyOrgParams.currencyId);
		}
	}

	public void OnBuyButton() {
		if (this.onBuyButtonCallback != null) {
			this.onBuyButtonCallback();
		}
	}
}

}
