/*
 * Fills the details panel for one PvP island hex. It shows the hourly (duration) and daily rewards
 * of that hex, each with its difference from the reward of the player's current territory, plus a
 * row for each opponent at that location. Populate reads the player's tier, tier version and
 * territory from the parent view's player service, and looks up both rewards through the island
 * rules service within one active topology. Populate must run first, because it stores the parent
 * view that the timer methods need. After that, Update refreshes the countdown to the daily
 * scoring reset about once a second.
 */
using AssetBundles;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class PvPIslandTerritoryDetailsPanel : MonoBehaviour
    {
        public void Populate(PvPView parent, PvPIslandHexOrg hexOrg, List<PvpLeaderboardEntryInfo> opponentsAtLocation)
        {
            parentPvPView = parent;

            IslandTerritoryDefinition distrct = hexOrg.currentHexDefinition;
            string iconName;
            string bundleName;

            //populate reward text
            int playerTerritoryDifficulty = parentPvPView.playerService.GetPlayerIslandPvPTier();
            // The topology chosen for the player's tier and tier version is reused for every
            // lookup below, so both difficulties are read from the same reward table.
            string defaultTopologyID = parentPvPView.islandPvpRulesService.GetActiveIslandTopologyID(parent.playerService.GetPlayerIslandPvPTierVersion(), playerTerritoryDifficulty);
            // Despite its name, this is the hourly reward for the shown hex's difficulty, not for
            // the player's own territory.
            var defaultDurationReward = parent.islandPvpRulesService.GetDurationRewardForDifficulty( playerTerritoryDifficulty, 
                                                                                                    parent.playerService.GetPlayerIslandPvPTierVersion(),
                                                                                                    defaultTopologyID,
                                                                                                    distrct.difficulty);

            //get territory difficulty:
            var playerTerritory = parent.islandPvpRulesService.GetTerritory(defaultTopologyID, parent.playerService.GetPlayerIslandPvPTerritoryName());
            // A territory missing from the topology counts as no reward.
            var playerTerritoryDurationReward = playerTerritory == null ? 0 : parent.islandPvpRulesService.GetDurationRewardForDifficulty(playerTerritoryDifficulty, 
                                                                                                            parent.playerService.GetPlayerIslandPvPTierVersion(),
                                                                                                            defaultTopologyID, 
                                                                                                            playerTerritory.difficulty);

            // Positive when the shown hex pays more than the player's territory. With 30 here and
            // 20 for the player's territory the text reads "30(+10)"; with 10 here it reads
            // "10(-10)"; equal rewards show "(+0)".
            int rewardDelta = defaultDurationReward - playerTerritoryDurationReward;
            hourlyRewardAmountText.text = defaultDurationReward.ToString();
            // A negative number already carries its minus sign, so only the non-negative branch
            // adds a plus.
            if(rewardDelta < 0)
                hourlyRewardAmountText.text += "(" + rewardDelta + ")";
            else
                hourlyRewardAmountText.text += "(+"+ rewardDelta + ")";

            // The icon comes from the reward currency's inventory item; an empty icon name skips
            // loading and keeps the current sprite.
            iconName = parent.playerService.GetIconNameForInventoryItem(parent.islandPvpRulesService.GetDurationRewardCurrency());
            bundleName = parent.playerService.GetAssetBundleNameForInventoryItem(parent.islandPvpRulesService.GetDurationRewardCurrency());
            if (string.IsNullOrEmpty(iconName) == false)
            {
                string errorString = string.Empty;
                // The bundle must already be loaded; a non-empty error string is logged and the
                // icon is left unchanged.
                LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out errorString);
                if (string.IsNullOrEmpty(errorString) == false)
                {
                    Debug.LogError("PvPIslandTerritoryDetailsPanel:" + errorString);
                }
                else
                {
                    // A failed or non-sprite load yields null through the as cast, which also
                    // leaves the previous sprite in place.
                    Sprite sprite = loadedBundle.m_AssetBundle.LoadAsset(iconName, typeof(Sprite)) as Sprite;
                    if (sprite != null)
                    {
                        hourlyRewardAmountIcon.sprite = sprite;
                    }
                }
            }


            // Stays null when the player's territory isn't found in the topology, and the amount
            // calculation below treats that as zero.
            var defaultDailyReward = playerTerritory == null ? null : parent.islandPvpRulesService.GetDailyRewardForDifficulty(
                                                                                    playerTerritoryDifficulty,
                                                                                    parent.playerService.GetPlayerIslandPvPTierVersion(),
                                                                                    defaultTopologyID,
                                                                                    playerTerritory.difficulty);
            var disrictDailyReward = parent.islandPvpRulesService.GetDailyRewardForDifficulty(
                                                                                    playerTerritoryDifficulty,
                                                                                    parent.playerService.GetPlayerIslandPvPTierVersion(), 
                                                                                    defaultTopologyID,
                                                                                    distrct.difficulty);
			// When the shown hex has no daily reward, the daily text and icon keep whatever they
			// showed before.
			if(disrictDailyReward != null)
			{
				// Only the first item of the first entry is displayed, so any other items or
				// entries are not reflected in the text.
				if(disrictDailyReward.entries.Count > 0 && disrictDailyReward.entries[0].Count > 0)
				{
					int currentAmount = disrictDailyReward.entries[0][0].itemQuantity;
					// A missing or empty daily reward for the player's own territory counts as zero.
					int defaultAmount = (defaultDailyReward != null && defaultDailyReward.entries != null && defaultDailyReward.entries.Count > 0 && defaultDailyReward.entries[0].Count > 0)
						? defaultDailyReward.entries[0][0].itemQuantity : 0;
					// Uses the same sign convention as the hourly delta: 50 here against a
					// territory with no daily reward reads "50(+50)".
					int dailyDelta = currentAmount - defaultAmount;
					dailyRewardAmountText.text = currentAmount.ToString();
					if(dailyDelta < 0 )
						dailyRewardAmountText.text += "(" + dailyDelta + ")";
					else
						dailyRewardAmountText.text += "(+" + dailyDelta + ")";

					iconName = parent.playerService.GetIconNameForInventoryItem(disrictDailyReward.entries[0][0].itemName);
					bundleName = parent.playerService.GetAssetBundleNameForInventoryItem(disrictDailyReward.entries[0][0].itemName);
				}
				

				// If the daily reward has no entries, iconName and bundleName still hold the
				// hourly currency values set above, so that icon is the one loaded here.
				if (string.IsNullOrEmpty(iconName) == false)
				{
					string errorString = string.Empty;
					LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out errorString);
					if (string.IsNullOrEmpty(errorString) == false)
					{
						Debug.LogError("PvPIslandTerritoryDetailsPanel:" + errorString);
					}
					else
					{
						Sprite sprite = loadedBundle.m_AssetBundle.LoadAsset(iconName, typeof(Sprite)) as Sprite;
						if (sprite != null)
						{
							dailyRewardAmountIcon.sprite = sprite;
						}
					}
				}
			}
            //populate at-location opponents
            for (int j = 0; j < territoryOpponentItems.Length; j++)
            {
                // Slots beyond the number of opponents are hidden, and opponents beyond the number
                // of slots get no row.
                if(j < opponentsAtLocation.Count)
                {
                    territoryOpponentItems[j].gameObject.SetActive(true);
                    // Whether the hex can be attacked is passed to each row, which uses it to
                    // decide whether to show its battle button.
                    territoryOpponentItems[j].Populate(parent, opponentsAtLocation[j], parent.playerColor, hexOrg.CanBeAttacked());
                }
                else
                {
                    territoryOpponentItems[j].gameObject.SetActive(false);
                }
            }

            // Resetting the timer and refreshing now makes the countdown appear at once, then
            // update every updateTime seconds.
            updateTimer = updateTime;
            UpdateDailyRewardTimer();
        }

        public void Update()
        {
            // Time.deltaTime is in seconds, so with updateTime at 1 the text changes about once a
            // second; any time left over past zero is dropped when the timer resets.
            updateTimer -= Time.deltaTime;
            if (updateTimer <= 0.0f)
            {
                UpdateDailyRewardTimer();

                updateTimer = updateTime;
            }
        }

        /// <summary>
        /// Does nothing until Populate has stored the parent view.
        /// </summary>
        public void UpdateDailyRewardTimer()
        {
            if(parentPvPView != null)
            {
                // The reset hour becomes a whole-hour time string, so hour 5 gives "5:00:00". The
                // time service turns that string into the time left until the reset.
                var pdataTimeStampString = parentPvPView.pvpRulesService.GetPVPScoringResetHour().ToString() + ":00:00";
                var timeleft = parentPvPView.timeService.GetTimeLeftTillNextReset(pdataTimeStampString);
                dailyRewardTimerText.text =   parentPvPView.timeService.s.TimeSpanAsDisplayString(timeleft);
            }
		}


        [SerializeField] TMP_Text dailyRewardAmountText;
        [SerializeField] Image dailyRewardAmountIcon;
        [SerializeField] TMP_Text dailyRewardTimerText;
        [SerializeField] TMP_Text hourlyRewardAmountText;
        [SerializeField] Image hourlyRewardAmountIcon;
        /// <summary>
        /// Set by Populate and null before then, which makes UpdateDailyRewardTimer do nothing.
        /// </summary>
        PvPView parentPvPView;

        /// <summary>
        /// A fixed pool of rows assigned in the inspector; its length caps how many opponents are
        /// listed.
        /// </summary>
        [SerializeField] PvPIslandTerritoryOpponentItem[] territoryOpponentItems;

        float updateTimer;
        const float updateTime = 1.0f;
    };
}
