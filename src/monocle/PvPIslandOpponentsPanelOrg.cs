/*
 * A Unity panel that shows the player's island PvP status: collected reward currency against its
 * cap, the hourly earn rate, the daily reward items with a countdown to the daily reset, whether a
 * battle can be fought now, and the prices of the refresh and rush purchases. Show stores the
 * parent PvPView, clears the texts and loads the duration-reward currency icon from an already
 * loaded asset bundle, then Populate activates the panel, dispatches the 3D view signal and fills
 * the reward slots. Once active, Update refreshes the reward timer and battle status about once
 * per second, and outside code feeds the collected amount through UpdateFillAmount. Populate and
 * UpdatePurchaseOptions dereference parentPvPView without a null check, so Show must run before
 * them.
 */
using System;
using System.Collections.ObjectModel;
using Vectrosity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.monocle.server.Requests;

using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
	public class PvPIslandOpponentsPanelOrg : MonoBehaviour
	{
		[SerializeField] Image currencyCollectImage;
		[SerializeField] Image currencyCollectFillImage;
		[SerializeField] TMP_Text currencyCollectText;
		[SerializeField] TMP_Text hourlyRateText;
		[SerializeField] TMP_Text dailyRewardsTimerText;
		[SerializeField] Image[] dailyRewardImages;
		[SerializeField] TMP_Text[] dailyRewardTexts;
		[SerializeField] TMP_Text battleStatusLabel;
		[SerializeField] TMP_Text timeLeftUntilNextBattle;
		[SerializeField] TMP_Text rewardsTierLabel;
		[SerializeField] GameObject refreshButton;
		[SerializeField] GameObject rushButton;
		[SerializeField] private TMP_Text refreshText;
		[SerializeField] private TMP_Text rushText;
		[SerializeField] private Image refreshCcyImage;
		[SerializeField] private Image rushCcyImage;
		[SerializeField] ButtonBadgeOrg freeBattleBadge;
		[SerializeField] ButtonBadgeOrg collectFullBadge;

		/// <summary>
		/// Set by Show and used as the source of every service this panel reads.
		/// </summary>
		private PvPView parentPvPView;
		/// <summary>
		/// Countdown in seconds until the next refresh in Update; it starts at zero, so the first
		/// frame refreshes at once.
		/// </summary>
		private float updateTimer;
		private const float updateTime = 1.0f; //In seconds
		/// <summary>
		/// Chooses between the countdown text and the no-reward text in UpdateDailyRewardTimer;
		/// Populate recomputes it from the territory's reward table.
		/// </summary>
		private bool currentlyEarnsDailyRewards = true;

		public void Show(PvPView parentView)
		{
			parentPvPView = parentView;

			if (hourlyRateText != null)
			{
				hourlyRateText.text = string.Empty;
			}

			if (currencyCollectText != null)
			{
				currencyCollectText.text = string.Empty;
			}

			string rewardCurrencyIconName = parentView.playerService.GetIconNameForInventoryItem(parentView.islandPvpRulesService.GetDurationRewardCurrency());
			string rewardCurrencyBundleName = parentView.playerService.GetAssetBundleNameForInventoryItem(parentView.islandPvpRulesService.GetDurationRewardCurrency());

			// With no icon name the image keeps whatever sprite it already had.
			if (!string.IsNullOrEmpty(rewardCurrencyIconName))
			{
				string prefabHasErrorString = string.Empty;
				// The bundle must already be loaded; failure is reported through the out string,
				// and a non-empty string means the bundle is not used.
				AssetBundles.LoadedAssetBundle myLoadedPFB = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(rewardCurrencyBundleName, out prefabHasErrorString);

				if (!string.IsNullOrEmpty(prefabHasErrorString))
				{
					Debug.LogError("PvPIslandTerritoryDetailsPanel:" + prefabHasErrorString);
				}
				else
				{
					// A missing or non-Sprite asset yields null and leaves the previous sprite in
					// place.
					Sprite rewardCurrencyImageAsset = myLoadedPFB.m_AssetBundle.LoadAsset(rewardCurrencyIconName, typeof(Sprite)) as Sprite;

					if (rewardCurrencyImageAsset != null)
					{
						currencyCollectImage.sprite = rewardCurrencyImageAsset;
					}
				}
			}

			Populate();
		}

		private void Populate()
		{
		    gameObject.SetActive(true);

            PvP3DViewParams pvp3DViewParams = new PvP3DViewParams();
            pvp3DViewParams.islandTier = parentPvPView.GetAvailableSelectionParams().islandTier;
            pvp3DViewParams.usedTopologyID = parentPvPView.GetAvailableSelectionParams().usedTopologyID;
            pvp3DViewParams.playersPerTerritory = parentPvPView.playersPerTerritory;
            parentPvPView.showPvP3DViewSignal.Dispatch(pvp3DViewParams);

			parentPvPView.UpdatePlayerDetails();

            UpdatePurchaseOptions();

		    UpdateBattleStatus();

		    // Hidden here; UpdateFillAmount shows it once the collected amount reaches the cap.
		    collectFullBadge.gameObject.SetActive(false);

		    rewardsTierLabel.text = parentPvPView.playerService.GetPlayerTierName();

			// Every slot starts hidden, so slots past the reward entries or without an icon stay
			// hidden; dailyRewardTexts needs at least as many elements as dailyRewardImages or
			// this loop throws.
			for (int i = 0; i < dailyRewardImages.Length; i++)
			{
				dailyRewardImages[i].enabled = false;
				dailyRewardTexts[i].enabled = false;
			}

			int islandPvPTier = parentPvPView.playerService.GetPlayerIslandPvPTier();
			string topologyID = parentPvPView.islandPvpRulesService.GetActiveIslandTopologyID(parentPvPView.playerService.GetPlayerIslandPvPTierVersion(), islandPvPTier);
			IslandTerritoryDefinition territoryDefinition = parentPvPView.islandPvpRulesService.GetTerritory(topologyID, parentPvPView.playerService.GetPlayerIslandPvPTerritoryName());
			// The reward table is looked up only when the territory is found; a null table counts
			// as no daily rewards.
			LootTableInfo rewardTable = territoryDefinition != null ? parentPvPView.islandPvpRulesService.GetDailyRewardForDifficulty(islandPvPTier, parentPvPView.playerService.GetPlayerIslandPvPTierVersion(), topologyID, territoryDefinition.difficulty) : null;
			string rewardItemIconName = string.Empty;
			string rewardItemBundleName = string.Empty;

			// Becomes true for any non-empty table, even when every entry is "None" and no slot is
			// shown.
			currentlyEarnsDailyRewards = false;

			if (rewardTable != null && rewardTable.entries.Count > 0)
			{
				currentlyEarnsDailyRewards = true;

				for (int i = 0; i < rewardTable.entries.Count; i++)
				{
				    // Only the first item of each entry is shown, and entry i goes into slot i.
				    string rewardItemName = rewardTable.entries[i][0].itemName;
                    int rewardItemQty = rewardTable.entries[i][0].itemQuantity;

					// Entries named "None" and entries beyond the available slots are skipped, so
					// 5 entries with 3 slots fill only slots 0 to 2.
					if (!rewardItemName.Equals("None") && dailyRewardTexts.Length > i && dailyRewardImages.Length > i)
					{
					    // The quantity is written before the icon check; if the icon name turns
					    // out empty the text is hidden again below.
					    dailyRewardTexts[i].text = rewardItemQty.ToString();

						rewardItemIconName = parentPvPView.playerService.GetIconNameForInventoryItem(rewardItemName);
						rewardItemBundleName = parentPvPView.playerService.GetAssetBundleNameForInventoryItem(rewardItemName);

						if (!string.IsNullOrEmpty(rewardItemIconName))
						{
							dailyRewardImages[i].enabled = true;
							dailyRewardTexts[i].enabled = true;

							string prefabHasErrorString = string.Empty;
							AssetBundles.LoadedAssetBundle myLoadedPFB = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(rewardItemBundleName, out prefabHasErrorString);

							if (!string.IsNullOrEmpty(prefabHasErrorString))
							{
								Debug.LogError("PvPIslandTerritoryDetailsPanel:" + prefabHasErrorString);
							}
							else
							{
								Sprite rewardItemImageAsset = myLoadedPFB.m_AssetBundle.LoadAsset(rewardItemIconName, typeof(Sprite)) as Sprite;

								if (rewardItemImageAsset != null)
								{
									dailyRewardImages[i].sprite = rewardItemImageAsset;
								}
							}
						}
						else
						{
							dailyRewardImages[i].enabled = false;
							dailyRewardTexts[i].enabled = false;
						}
					}
				}
			}

			// Zero makes the next Update refresh the timer and battle status straight away.
			updateTimer = 0f;

			UpdateDailyRewardTimer();
		}

		/// <summary>
		/// Returns false without touching the UI when the view or either service is missing, and
		/// true once the texts and fill are updated. The text reads "amount/max" with both numbers
		/// formatted, and the hourly rate is recomputed on each call.
		/// </summary>
		public bool UpdateFillAmount(int amount)
		{
			if (parentPvPView != null && parentPvPView.playerService != null && parentPvPView.islandPvpRulesService != null)
			{
				if (currencyCollectText != null)
				{
					currencyCollectText.text = MonocleGameConstants.FormatLargeNumber(amount) + "/" + MonocleGameConstants.FormatLargeNumber(parentPvPView.islandPvpRulesService.GetMaxCollectRewardCurrency());

					int islandPvPTier = parentPvPView.playerService.GetPlayerIslandPvPTier();
					string topologyID = parentPvPView.islandPvpRulesService.GetActiveIslandTopologyID(parentPvPView.playerService.GetPlayerIslandPvPTierVersion(), islandPvPTier);
					IslandTerritoryDefinition territoryDefinition = parentPvPView.islandPvpRulesService.GetTerritory(topologyID, parentPvPView.playerService.GetPlayerIslandPvPTerritoryName());

					if (territoryDefinition != null)
					{
						// The territory comes from the player's active topology, while the rate
						// lookup uses the topology from the view's selection params.
						int difficultyAmount = parentPvPView.islandPvpRulesService.GetDurationRewardForDifficulty(islandPvPTier, parentPvPView.playerService.GetPlayerIslandPvPTierVersion(), parentPvPView.GetAvailableSelectionParams().usedTopologyID, territoryDefinition.difficulty);
						hourlyRateText.text = difficultyAmount + "/hr";
					}

					if (collectFullBadge != null)
					{
						// Only an amount exactly equal to the cap shows the badge; any other
						// value, including one above the cap, hides it.
						if (amount == parentPvPView.islandPvpRulesService.GetMaxCollectRewardCurrency())
						{
							collectFullBadge.gameObject.SetActive(true);
							collectFullBadge.SetValue(1, true);
						}
						else
						{
						    collectFullBadge.gameObject.SetActive(false);
						}
					}
				}

				if (currencyCollectFillImage != null)
				{
					// The ratio is clamped to 0..1, so 750 of 1000 fills 0.75 and 1200 of 1000
					// fills 1.
					currencyCollectFillImage.fillAmount = Mathf.Clamp((float) amount/(float)parentPvPView.islandPvpRulesService.GetMaxCollectRewardCurrency(), 0, 1.0f);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Runs every frame but does the refresh only when the countdown runs out.
		/// </summary>
		public void Update()
		{
			updateTimer -= Time.deltaTime;

			if (updateTimer <= 0.0f)
			{
				UpdateDailyRewardTimer();
			    UpdateBattleStatus();

                // The timer restarts at a full second rather than carrying over the overshoot, so
                // the interval drifts slightly with frame time.
                updateTimer = updateTime;
			}
		}

		public void UpdateDailyRewardTimer()
		{
            if (parentPvPView != null)
			{
				if (currentlyEarnsDailyRewards)
				{
					// The reset hour becomes a time string, so hour 5 gives "5:00:00".
					string time = parentPvPView.pvpRulesService.GetPVPScoringResetHour() + ":00:00";
					TimeSpan timespanLeft = parentPvPView.timeService.GetTimeLeftTillNextReset(time);

					dailyRewardsTimerText.text = LocalizationManager.GetInstance().GetString("kLang_PvP.DailyRewardRate") + " " + parentPvPView.timeService.s.TimeSpanAsDisplayString(timespanLeft, true);
				}
				else
				{
					dailyRewardsTimerText.text = LocalizationManager.GetInstance().GetString("kLang_PvP.NoDailyReward");
				}
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// All three action elements are hidden first, then exactly one state is shown: limit
		/// reached shows refresh, an available attempt shows the free badge with the count, and
		/// otherwise the rush button and regen countdown. With no parent view all three stay
		/// hidden.
		/// </summary>
		protected void UpdateBattleStatus()
		{
			refreshButton.gameObject.SetActive(false);
			rushButton.gameObject.SetActive(false);
			freeBattleBadge.gameObject.SetActive(false);

            if (parentPvPView != null)
            {
                //Battle status label options
                // Battle Completed * Limit Reached
                // Battle Mode Ready * Attempts remaining
                // Battle Waiting * Time left

                if (parentPvPView.playerService.HasReachedDailyPvPAttemptLimit())
                {
                    battleStatusLabel.text = "BATTLE: <color=red>COMPLETED</color>";
                    timeLeftUntilNextBattle.text = string.Empty;

                    refreshButton.gameObject.SetActive(true);
                }
                else
                {
                    if (parentPvPView.playerService.HasAvailablePvPAttempt())
                    {
                        int remainingPlayerPvPAttempts = parentPvPView.playerService.GetRemainingPvpAttempts();
                        battleStatusLabel.text = "BATTLE: <color=green>READY [" + remainingPlayerPvPAttempts + "]</color>";
                        timeLeftUntilNextBattle.text = string.Empty;

                        freeBattleBadge.gameObject.SetActive(true);
                        freeBattleBadge.SetValue(1, true);
                    }
                    else
                    {
                        battleStatusLabel.text = "BATTLE: <color=yellow>WAITING</color>";
                        int remainingTimeSec = parentPvPView.playerService.GetRemainingTimeTillPvPAttemptRegen();//Update time left
                        // Seconds are split into minutes and remainder, so 125 gives "Time Left:
                        // 2m 5s"; the seconds are not zero-padded.
                        timeLeftUntilNextBattle.text = "Time Left: " + (remainingTimeSec / 60) + "m " + (remainingTimeSec % 60) + "s";
                        
                        rushButton.gameObject.SetActive(true);
                    }
                }
            }
		}

        /// <summary>
        /// Each price depends on how many of that purchase the player made today, and only the
        /// first cost option is shown. An empty cost list leaves the previous text.
        /// </summary>
        protected void UpdatePurchaseOptions()
        {
            //Update the hurry cost and the reset cost
            int resetAmountPurchased = parentPvPView.playerService.GetPvPDailyResetAmountPurchasedToday();
            ReadOnlyCollection<CostOptionInfo> resetCost = parentPvPView.pvpRulesService.GetResetCost(resetAmountPurchased);
            if(resetCost.Count > 0)
            {
                refreshText.text = "REFRESH " + resetCost[0].quantity;
            }

            int hurryAmountPurchased = parentPvPView.playerService.GetPvPHurryAmountPurchasedToday();
            // The reset-cost variable is reused here to hold the hurry cost.
            resetCost = parentPvPView.pvpRulesService.GetHurryRegenCost(hurryAmountPurchased);
            if (resetCost.Count > 0)
            {
                rushText.text = "RUSH " + resetCost[0].quantity;
            }
        }
	}
}
