/*
 * Shows the countdown until a shipments store resets and the cost to refresh it early. Populate
 * reads the reset time and the first refresh cost option from RefreshTimerOrgParams. Update then
 * calls OnTimer about once a second, which recomputes the time left, shows it, and calls
 * OnTimerExpired on every tick while the time left is zero or below. The refresh button forwards
 * to OnPurchaseRefresh.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using TMPro;

namespace jalvabex.prirovex.monocle
{
	public class RefreshTimerOrgParams : IViewOrganizerParameter
	{
		public DateTime resetTime;
		public StoreDefinitionListInfo shipmentsStoreInfo;
		public TimeService timeService;
		public PlayerService playerService;
		public Action OnPurchaseRefresh;
		public Action OnPurchaseCancelled;
		public Action OnTimerExpired;
	}
	public class RefreshTimerOrg : MonoBehaviour, IViewOrganizer
	{
		[SerializeField]
		public TMP_Text timeLeftToRefresh;

		[SerializeField]
		public TMP_Text refreshNowLabel;
		[SerializeField]
		public TMP_Text refreshCost;
		[SerializeField]
		public Image refreshCurrency;

		private RefreshTimerOrgParams parameters;
		protected TimeSpan timeLeftTillPrizes;
		/// <summary>
		/// Starts at 0, so the first Update runs OnTimer at once.
		/// </summary>
		protected float updateTimer;
		/// <summary>
		/// Seconds between OnTimer calls.
		/// </summary>
		protected float updateTime = 1f;

		protected List<string> formatParams = new List<string>();

		public void Populate(IViewOrganizerParameter p)
		{
			parameters = (RefreshTimerOrgParams)p;
			timeLeftTillPrizes = parameters.timeService.GetTimeLeftTillNextReset(parameters.resetTime);
			DisplayRemainingTime();

			// The cost depends on the number of shipments bought today, and the first option is
			// used, so the list must not be empty.
			int amountPurchased = parameters.playerService.GetShipmentAmountPurchasedToday(parameters.shipmentsStoreInfo);
			List<CostOptionInfo> costToRefresh = parameters.shipmentsStoreInfo.GetResfreshCostOptions(amountPurchased);
			CostOptionInfo costToRefreshOption = costToRefresh[0];
			refreshNowLabel.text = "REFRESH NOW";
			refreshCost.text = costToRefreshOption.quantity.ToString("N0");

			if (refreshCurrency!=null) {
				string bundleName = string.Empty;
				// A currency whose asset bundle is not loaded gets no sprite.
				AssetBundles.LoadedAssetBundle loadedBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(parameters.playerService.GetAssetBundleNameForInventoryItem(costToRefreshOption.currency), out bundleName);
				Sprite currencySprite = loadedBundle != null ? loadedBundle.m_AssetBundle.LoadAsset<Sprite>(parameters.playerService.GetIconNameForInventoryItem(costToRefreshOption.currency)) : null;
				refreshCurrency.sprite = currencySprite;
			}
		}

		/// <summary>
		/// Formats the remaining time with TimeSpanAsDisplayString and shows it after a fixed
		/// English prefix; this is skipped when no label is assigned.
		/// </summary>
		protected void DisplayRemainingTime()
		{
			formatParams.Clear();
			formatParams.Add(parameters.timeService.s.TimeSpanAsDisplayString(timeLeftTillPrizes, true));
			string s = LocalizationManager.GetInstance().GetString("kLang_Store.TimeLeftToRefresh", formatParams);
			if (timeLeftToRefresh != null)
			{
				timeLeftToRefresh.text = "TIME LEFT TO REFRESH: " + parameters.timeService.s.TimeSpanAsDisplayString(timeLeftTillPrizes, true);
			}
		}

		public void Hide()
		{

		}

		public void Update()
		{
			// Counts down scaled frame time and, on reaching zero, resets to updateTime and runs
			// OnTimer.
			updateTimer -= Time.deltaTime;
			if (updateTimer <= 0f)
			{
				updateTimer = updateTime;
				OnTimer();
			}
		}

		public void OnCancelButton()
		{

		}

		public void OnRefreshButton() {
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			if (parameters.OnPurchaseRefresh != null) {
				parameters.OnPurchaseRefresh();
			}
		}

		protected void OnTimer()
		{
			// Does nothing before Populate has supplied parameters.
			if (parameters != null && parameters.timeService != null)
			{
				timeLeftTillPrizes = parameters.timeService.GetTimeLeftTillNextReset(parameters.resetTime);
				// Once the reset time has passed, TotalSeconds is negative and the callback fires;
				// ShipmentsStoreOrg wires it to refetch shipments.
				if (timeLeftTillPrizes.TotalSeconds <= 0 && parameters.OnTimerExpired != null)
				{
					parameters.OnTimerExpired();
				}
				DisplayRemainingTime();
			}
		}
	}
}
