/*
 * Drives the guild screen header: two currency displays, the guild name and motto labels, a
 * home-button badge and a manage-guild button. Populate stores the owning GuildView, and every
 * other method reads its services, so Populate has to run before UpdateValues or the gold button
 * handler. Populate configures both currency groups, sets the badge, then calls UpdateValues to
 * fill the labels. UpdateValues can be called again later to re-read balances and guild data.
 */
namespace jalvabex.prirovex.monocle {
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;
	using jalvabex.prirovex.sharedcomponents.audiomanager;
	using jalvabex.prirovex.monocle.server.Requests;

	public class GuildHUDOrg : MonoBehaviour 
	{
		[SerializeField] private CurrencyGroupOrg 	goldCurrencyGroup;
		[SerializeField] private CurrencyGroupOrg 	guildCurrencyGroup;
		[SerializeField] private TMP_Text 			guildNameLabel;
		[SerializeField] private TMP_Text 			guildMottoLabel;
		[SerializeField] private Button manageGuildButton;
		public ButtonBadgeOrg homeButtonBadge;

		protected GuildView						parentGuildView;

		public void Populate(GuildView p)
		{
			parentGuildView = p;

			// Guild currency is display-only, with no buy button and no callback, unlike the gold
			// group below.
			var guildCurrencyParams = new CurrencyGroupOrgParams();
			guildCurrencyParams.showBuyButton = false;
			guildCurrencyParams.assetsMgtService = parentGuildView.assetsMgtService;
			guildCurrencyParams.currencyId = "GuildCurrency";
			guildCurrencyParams.playerService = parentGuildView.playerService;
			guildCurrencyGroup.Populate(guildCurrencyParams);

			var goldCurrencyParams = new CurrencyGroupOrgParams();
			goldCurrencyParams.showBuyButton = true;
			goldCurrencyParams.buyButtonCallback = OnGetMoreGoldButton;
			goldCurrencyParams.assetsMgtService = parentGuildView.assetsMgtService;
			goldCurrencyParams.currencyId = "Gold";
			goldCurrencyParams.playerService = parentGuildView.playerService;
			goldCurrencyGroup.Populate(goldCurrencyParams);

			homeButtonBadge.SetValue(parentGuildView.playerService.GetHomeButtonBadgeValue(), true);

			UpdateValues();
		}

		public void UpdateValues()
		{
			guildCurrencyGroup.RefreshValue();
			goldCurrencyGroup.RefreshValue();

			GuildInfo guildInfo = parentGuildView.playerService.GetPlayerGuildInfo();
			// With no guild, both labels are blanked rather than left showing an earlier guild's
			// text.
			if (guildInfo != null) {
				guildNameLabel.text = guildInfo.name;
				guildMottoLabel.text = guildInfo.motto;
			} else {
				guildNameLabel.text = string.Empty;
				guildMottoLabel.text = string.Empty;
			}

			// Only the guild owner sees the manage button, and this is re-checked on every
			// refresh, so an ownership change shows after the next UpdateValues.
			manageGuildButton.gameObject.SetActive(parentGuildView.playerService.IsGuildOwner());
		}

		public void OnGetMoreGoldButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			// Builds a quick-purchase request for the gold store product id from the game rules
			// and hands it to the view's signal rather than opening anything here.
			var showQuickPurchasePopupViewParams = new QuickPurchasePopupViewParams();
			showQuickPurchasePopupViewParams.productID = parentGuildView.gameRulesService.GetGoldStoreProductID();
			parentGuildView.showQuickPurchasePopupViewSignal.Dispatch(showQuickPurchasePopupViewParams);
		}

	}

}
