/*
 * Fills a Unity panel with details of a selected PvP island territory: the local player's name,
 * level and rating, the element set for that territory, the hourly and daily rewards for holding
 * it compared with the player's current territory, the opponents found there, and a countdown to
 * the daily reset. Show fills everything in one pass and stores the parent popup, whose services
 * the countdown later reads. Update then refreshes the countdown about once per second. Hide only
 * deactivates the GameObject.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class PvP3DViewTerritoryDetailsPanel: MonoBehaviour
	{
		[SerializeField] private TMP_Text dailyRewardsTimerText;
		/// <summary>
		/// Paired by index with dailyRewardAmountIcons; the reset loop in Show indexes the icons by
		/// this array's length, so the icon array must be at least as long.
		/// </summary>
		[SerializeField] private TMP_Text[] dailyRewardAmountTexts;
		[SerializeField] private Image[] dailyRewardAmountIcons;
		[SerializeField] private TMP_Text dailyRewardTimerText;
		[SerializeField] private TMP_Text hourlyRewardAmountText;
		[SerializeField] private Image hourlyRewardAmountIcon;
		[SerializeField] private ScrollRect opponentScrollView;
		/// <summary>
		/// Fixed set of opponent slots; opponents beyond this count are not shown.
		/// </summary>
		[SerializeField] private PvP3DViewTerritoryOpponentItem[] territoryOpponentItems;

		[SerializeField] private TMP_Text playerNameText;
		[SerializeField] private TMP_Text playerLevelText;
		[SerializeField] private TMP_Text playerRatingText;
		[SerializeField] private ElementItemOrg elementsPanel;

		/// <summary>
		/// Stays null until the first Show, and while null UpdateDailyRewardTimer does nothing.
		/// </summary>
		private PvPViewPopups parentPvPViewPopups;
		private IslandTerritoryDefinition hexDefinition;

		const float updateTime = 1f;
		float updateTimer = 0f;

		public void Show(PvPViewPopups parent, IslandTerritoryDefinition itd, List<PvpLeaderboardEntryInfo> opponentsAtLocation)
		{
			gameObject.SetActive(true);
			parentPvPViewPopups = parent;
			playerNameText.text = parentPvPViewPopups.playerService.GetPlayerName();
			playerLevelText.text = " <color=#ffcc00>" + parentPvPViewPopups.playerService.GetPlayerLevel() + "</color>";
			playerRatingText.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + 
				" <color=#ffcc00>" + MonocleGameConstants.FormatLargeNumber(parentPvPViewPopups.playerService.GetPvPRating()) + "</color>";

			string iconName;
			string bundleName;
			ElementItemOrgParams p = new ElementItemOrgParams ();
			p.assetsMgtService = parentPvPViewPopups.assetsMgtService;
			// The set shown in the elements panel is looked up from the territory's name.
			p.setDefinitionId = parentPvPViewPopups.setRulesService.GetPvPSetName (itd.territoryName);
			p.setRulesService = parentPvPViewPopups.setRulesService;
			p.OnCTA = OnElementDetails;
			p.assetsMgtService = parentPvPViewPopups.assetsMgtService;
			elementsPanel.Populate (p);

			//update the rewards
			int tierLvl = parentPvPViewPopups.playerService.GetPlayerIslandPvPTier ();
			// The same topology is used for both the selected and the current territory, so both
			// rewards are compared under one tier and version.
			string topologyName = parentPvPViewPopups.islandPvpRulesService.GetActiveIslandTopologyID (
				parent.playerService.GetPlayerIslandPvPTierVersion (), tierLvl);
			int rewardAmount = parent.islandPvpRulesService.GetDurationRewardForDifficulty (tierLvl,
				parent.playerService.GetPlayerIslandPvPTierVersion (), topologyName, itd.difficulty);
			IslandTerritoryDefinition currentTerritory = parent.islandPvpRulesService.GetTerritory (topologyName,
				parent.playerService.GetPlayerIslandPvPTerritoryName());
			// A current territory missing from the topology counts as no reward.
			int currentReward = currentTerritory != null ? parent.islandPvpRulesService.GetDurationRewardForDifficulty (tierLvl,
				parent.playerService.GetPlayerIslandPvPTierVersion (), topologyName, currentTerritory.difficulty) : 0;
			// Example: rewardAmount 120 and currentReward 150 give delta -30, shown as "120 (-30)"
			// in red; equal rewards give delta 0, shown as "+0" in green.
			int delta = rewardAmount - currentReward;
			hourlyRewardAmountText.text = rewardAmount.ToString ();
			if (delta < 0) {
				hourlyRewardAmountText.text += " <color=red>(-" + (-delta) + ")</color>";
			} else {
				hourlyRewardAmountText.text += " <color=green>(+" + delta + ")</color>";
			}
			iconName = parent.playerService.GetIconNameForInventoryItem (parent.islandPvpRulesService.GetDurationRewardCurrency ());
			bundleName = parent.playerService.GetAssetBundleNameForInventoryItem (parent.islandPvpRulesService.GetDurationRewardCurrency ());
			if (!string.IsNullOrEmpty (iconName)) {
				string iconErrorString = string.Empty;
				// On a bundle error the message is logged and the icon keeps whatever sprite it
				// already had.
				LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle (bundleName, out iconErrorString);
				if (!string.IsNullOrEmpty (iconErrorString)) {
					Debug.LogError ("PvPIslandTerritoryDetailsPanel:" + iconErrorString);
				} else {
					Sprite iconSprite = loadedBundle.m_AssetBundle.LoadAsset (iconName, typeof(Sprite)) as Sprite;
					if (iconSprite != null) {
						hourlyRewardAmountIcon.sprite = iconSprite;
					}
				}
			}
			// Hides every daily slot first so entries from an earlier Show do not stay visible
			// when the new territory has fewer rewards.
			for (int i = 0; i < dailyRewardAmountTexts.Length; i++) {
				dailyRewardAmountIcons [i].enabled = false;
				dailyRewardAmountTexts [i].enabled = false;
			}
			LootTableInfo currentDaily = currentTerritory != null ? parent.islandPvpRulesService.GetDailyRewardForDifficulty (tierLvl, parentPvPViewPopups.playerService.GetPlayerIslandPvPTierVersion (),
				topologyName, currentTerritory.difficulty) : null;
			LootTableInfo daily = parent.islandPvpRulesService.GetDailyRewardForDifficulty (tierLvl, parent.playerService.GetPlayerIslandPvPTierVersion (),
				topologyName, itd.difficulty);
			// Default text stays unless at least one non-"None" entry fits into a slot.
			dailyRewardsTimerText.text = LocalizationManager.GetInstance().GetString("kLang_PvP.NoDailyReward");
			if (daily != null && daily.entries.Count > 0) {
				for (int i = 0; i < daily.entries.Count; i++) {
					iconName = string.Empty;
					// Only the first item of each entry row is read.
					string itemName = daily.entries [i] [0].itemName;
					int qty = daily.entries [i] [0].itemQuantity;
					if (!itemName.Equals ("None")) {
						int currentQty = 0;
						// Current rewards are matched by position; a missing entry counts as 0, so
						// qty 5 against nothing shows "5 (+5)".
						if (currentDaily != null && currentDaily.entries.Count > i) {
							currentQty = currentDaily.entries [i] [0].itemQuantity;
						}
						int del = qty - currentQty;
						// Entries beyond the number of slots are skipped.
						if (dailyRewardAmountTexts.Length > i && dailyRewardAmountIcons.Length > i) {
							dailyRewardAmountTexts [i].text = qty.ToString ();
							dailyRewardsTimerText.text = LocalizationManager.GetInstance().GetString("kLang_PvP.DailyRewardRate");
							if (del < 0) {
								dailyRewardAmountTexts [i].text += " <color=red>(-" + (-del) + ")</color>";
							} else {
								dailyRewardAmountTexts [i].text += " <color=green>(+" + del + ")</color>";
							}
							iconName = parent.playerService.GetIconNameForInventoryItem (itemName);
							bundleName = parent.playerService.GetAssetBundleNameForInventoryItem (itemName);
							if (!string.IsNullOrEmpty (iconName)) {
								dailyRewardAmountIcons [i].enabled = true;
								dailyRewardAmountTexts [i].enabled = true;
								// This single timer label is shared, so its visibility ends up
								// following the last processed entry that fit into a slot.
								dailyRewardTimerText.enabled = true;
								string iconDailyErrorString = string.Empty;
								LoadedAssetBundle loadedBundleDaily = AssetBundleManager.GetLoadedAssetBundle (bundleName, out iconDailyErrorString);
								if (!string.IsNullOrEmpty (iconDailyErrorString)) {
									Debug.LogError ("PvPIslandTerritoryDetailsPanel:" + iconDailyErrorString);
								} else {
									Sprite iconDailySprite = loadedBundleDaily.m_AssetBundle.LoadAsset (iconName, typeof(Sprite)) as Sprite;
									if (iconDailySprite != null) {
										dailyRewardAmountIcons [i].sprite = iconDailySprite;
									}
								}
							} else {
								dailyRewardAmountIcons [i].enabled = false;
								dailyRewardAmountTexts [i].enabled = false;
								dailyRewardTimerText.enabled = false;
							}
						}
					}
				}
			}

			//update the opponents
			for (int i = 0; i < territoryOpponentItems.Length; i++) {
				// Slots past the end of the opponent list are hidden.
				if (i < opponentsAtLocation.Count) {
					territoryOpponentItems [i].gameObject.SetActive (true);
					territoryOpponentItems[i].Populate (parent, opponentsAtLocation [i], Color.white, true,
						elementsPanel.tagId);
				} else {
					territoryOpponentItems [i].gameObject.SetActive (false);
				}
			}

			// A zero timer plus the direct call makes the countdown correct at once; the next
			// Update still sees a non-positive timer and refreshes again before settling into the
			// one-second cadence.
			updateTimer = 0;
			UpdateDailyRewardTimer ();

			parentPvPViewPopups.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PvPViewTerritoryShown);
			// Scrolling the opponent list is disabled while any tutorial phase is active.
			opponentScrollView.enabled = !parent.ftueManagerService.IsInAnyPhase();
		}

		/// <summary>
		/// Returns the battle button of the first slot even if that slot is hidden; null only when
		/// no slots exist.
		/// </summary>
		public RectTransform GetOpponentButtonRect()
		{
			if (territoryOpponentItems.Length > 0) {
				return territoryOpponentItems [0].GetBattleButtonRect ();
			}
			return null;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Update()
		{
			// Counts down by frame time and refreshes when it reaches zero, then waits updateTime
			// seconds again.
			updateTimer -= Time.deltaTime;
			if (updateTimer <= 0) {
				UpdateDailyRewardTimer ();
				updateTimer = updateTime;
			}
		}

		public void UpdateDailyRewardTimer()
		{
			if (parentPvPViewPopups != null) {
				// Builds a clock string from the reset hour, e.g. hour 5 becomes "5:00:00".
				string resetHour = parentPvPViewPopups.pvpRulesService.GetPVPScoringResetHour () + ":00:00";
				TimeSpan t = parentPvPViewPopups.timeService.GetTimeLeftTillNextReset (resetHour);
				dailyRewardTimerText.text = parentPvPViewPopups.timeService.s.TimeSpanAsDisplayString (t, true);
			}
		}


		protected void OnElementDetails(SetDefinition sd)
		{
		}
	}
}
