/*
 * Fills the store header's currency groups from StoreHUDOrgParams: gems and gold every time, an
 * extra currency only when a name is given, and the home button badge from the player service.
 * UpdateCurrencyGroup builds CurrencyGroupOrgParams and populates one group, skipping groups that
 * are not assigned. It reads hudOrgParams, so Populate must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
    public class StoreHUDOrgParams : IViewOrganizerParameter
	{
		public MonocleAssetsManagementService assetsMgtService;
		public PlayerService playerService;
		public string extraCurrencyName;
    }
	public class StoreHUDOrg : MonoBehaviour, IViewOrganizer
	{
		[SerializeField]
		public GameObject backButton;

		[SerializeField]
		public GameObject homeButton;

		[SerializeField]
		public CurrencyGroupOrg extraCurrencyGroup;
		[SerializeField]
		public CurrencyGroupOrg gemsGroup;
		[SerializeField]
		public CurrencyGroupOrg coinsGroup;

		protected StoreHUDOrgParams hudOrgParams;
		public ButtonBadgeOrg homeButtonBadge;

		public void Populate(IViewOrganizerParameter parameter)
		{
			hudOrgParams = (StoreHUDOrgParams)parameter;
			if (extraCurrencyGroup!=null) {
				// A null or empty extra currency name hides the group.
				if (String.IsNullOrEmpty(hudOrgParams.extraCurrencyName)) {
					extraCurrencyGroup.gameObject.SetActive(false);
				}
				else {
					extraCurrencyGroup.gameObject.SetActive(true);
					UpdateCurrencyGroup(extraCurrencyGroup, hudOrgParams.extraCurrencyName, false);
				}
			}
			// The buy button is off for all three groups.
			UpdateCurrencyGroup(gemsGroup, "Gem", false);
			UpdateCurrencyGroup(coinsGroup, "Gold", false);

			homeButtonBadge.SetValue(hudOrgParams.playerService.GetHomeButtonBadgeValue(), true);
        }

		public void UpdateCurrencyGroup(CurrencyGroupOrg v, string currencyId, bool showButton)
		{
			if (v != null)
			{
				CurrencyGroupOrgParams cgo = new CurrencyGroupOrgParams();
				cgo.assetsMgtService = hudOrgParams.assetsMgtService;
				cgo.playerService = hudOrgParams.playerService;
				cgo.currencyId = currencyId;
				cgo.showBuyButton = showButton;
				v.Populate(cgo);
			}
		}
	}
}
