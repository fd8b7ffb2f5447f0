/*
 * Shows the guild leaderboard: the player's own guild entry, the top entries, and the reward tier
 * for the player's current rank with a countdown to the reset. Show stores the parent GuildView,
 * raises the sync popup, clears both content lists and asks the server manager for the
 * leaderboard. The success callback activates the panel, builds both lists and dismisses the sync
 * popup, and the error callback only dismisses it. If the response has no entry for the player's
 * guild, the panel hides and calls the parent's Show with null. Taps on items and guilds are
 * forwarded as signals on the parent view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class GlobalLeaderboardPanelOrg: MonoBehaviour {

		#region Inspector

		[SerializeField] ScrollRect guildsScrollRect;
		[SerializeField] GameObject guildsContentParent;
		[SerializeField] GuildLeaderboardItemOrg playerGuildLeaderboarItem;
		[SerializeField] GuildLeaderboardItemOrg guildSelectItemOrgPrefab;

		[SerializeField] ScrollRect guildRewardsScrollRect;
		[SerializeField] GameObject guildsRewardsContentParent;
		[SerializeField] SimulateRewardsItemOrg rewardsItemPrefab;
		[SerializeField] TMPro.TMP_Text guildRewardsTierLabel;
		[SerializeField] TMPro.TMP_Text guildRewardsTimeLeftLabel;

		#endregion
		GuildView parentGuildView;

		/// <summary>
		/// Holds the reset date from the latest response; when it is null, PopulateCurrentRewards
		/// falls back to a default countdown.
		/// </summary>
		DateTime? leaderboardResetDate;

		#region Public Methods

		public void Show(GuildView parentView)
		{
			this.parentGuildView = parentView;
			// Cleared before each request so a date from an earlier Show is never used.
			leaderboardResetDate = null;

			parentGuildView.showServerSyncPopupSignal.Dispatch(true);

			//Clear the previous UI elements
			for (int i = 0; i < guildsContentParent.transform.childCount; ++i)
				GameObject.Destroy(guildsContentParent.transform.GetChild(i).gameObject);

			// Destroy is deferred to the end of the frame, so childCount does not shrink during
			// these loops and every index stays valid.
			for (int i = 0; i < guildsRewardsContentParent.transform.childCount; ++i)
				GameObject.Destroy(guildsRewardsContentParent.transform.GetChild(i).gameObject);

			//Do this after we clear the children
			parentView.serverService.GetServerManager().GetGuildsLeaderboard((jalvabex.prirovex.monocle.server.Requests.GetGuildsLeaderboardResponse guildsLbResp) => {
				// Activation waits for a successful response, so on error the panel keeps its
				// previous active state.
				this.gameObject.SetActive(true);
			
				// When the player's guild has no entry, control goes back to the parent view's
				// Show with null and no lists are built.
				if (guildsLbResp.playerGuildCurrentEntry == null) {
					this.Hide();
					parentView.Show(null);
					return;
				}
				playerGuildLeaderboarItem.Populate(guildsLbResp.playerGuildCurrentEntry, parentView.guildRulesService.GetMaxGuildMembers());
			
				// Stored before PopulateCurrentRewards, which reads it to compute the countdown.
				leaderboardResetDate = guildsLbResp.leaderboardResetDate;
				PopulateCurrentRewards(guildsLbResp.playerGuildCurrentEntry.rank);

				//Populate our results
				for (int i = 0; i < guildsLbResp.topEntries.Count; ++i)
				{
					var leaderboardEntry = guildsLbResp.topEntries[i];
					GuildLeaderboardItemOrg guildItemOrgInstance = GameObject.Instantiate(guildSelectItemOrgPrefab) as GuildLeaderboardItemOrg;
					guildItemOrgInstance.transform.SetParent(guildsContentParent.transform);
					guildItemOrgInstance.transform.localScale = Vector3.one;
					guildItemOrgInstance.Populate(leaderboardEntry, parentView.guildRulesService.GetMaxGuildMembers());
					// Each item reports a tap through OnGuildSelected, passing a guild id.
					guildItemOrgInstance.onButtonPressed = OnGuildSelected;
				}

				parentGuildView.showServerSyncPopupSignal.Dispatch(false);

			}, (string httpError, jalvabex.prirovex.monocle.server.Requests.ErrorResponse errorResponse) =>
			{
				parentGuildView.showServerSyncPopupSignal.Dispatch(false);
			});

			// This runs right after the request is issued, not after the callback fills the list.
			guildsScrollRect.verticalNormalizedPosition = 1.0f;
		}

		/// <summary>
		/// Sets the rank label and the countdown, then appends one reward item per loot table entry
		/// to the rewards list that Show cleared.
		/// </summary>
		private void PopulateCurrentRewards(long rank)
		{
			guildRewardsTierLabel.text = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_PvP.RankWithValue", new List<string>() { rank.ToString()});

			TimeSpan timeLeft;
			if (leaderboardResetDate != null)
				timeLeft = parentGuildView.timeService.GetTimeLeftTillNextReset(leaderboardResetDate.Value);
			else
				timeLeft = parentGuildView.timeService.GetTimeLeftTillNextReset(0, 1);

			// For example, 2 days, 5 hours and 7 minutes format as "2 d 5 h 7 m"; D adds no
			// padding, and seconds are dropped.
			var days = String.Format("{0:D} d {1:D} h {2:D} m", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes);
			guildRewardsTimeLeftLabel.text = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.TimeLeft", new List<string>() { days});

			var rewardsTier = parentGuildView.guildRulesService.GetGuildsLeaderboardRewardsAtRank(rank);
			// With no tier for this rank, both labels stay set and the rewards list stays empty.
			if (rewardsTier == null)
				return;
			
			for (int i = 0; i < rewardsTier.lootTable.entries.Count; ++i)
			{
				var lootTableEntryList = rewardsTier.lootTable.entries[i];
				SimulateRewardsItemOrg rewardsItemOrgInstance = GameObject.Instantiate(rewardsItemPrefab, guildsRewardsContentParent.transform) as SimulateRewardsItemOrg;
				rewardsItemOrgInstance.transform.localScale = Vector3.one;

				RewardsItemOrgParams itemParams = new RewardsItemOrgParams();
				itemParams.assetsMgtService = parentGuildView.assetsMgtService;
				itemParams.cardDefinitionService = parentGuildView.cardDefinitionService;
				// Only the first entry of each list is shown, as both the item name and the
				// quantity.
				itemParams.itemName = lootTableEntryList[0].itemName;
				itemParams.itemQuantity = lootTableEntryList[0].itemQuantity;
				itemParams.playerService = parentGuildView.playerService;
				itemParams.buttonCallback = OnItemSelected;

				rewardsItemOrgInstance.Populate(itemParams);
			}
		}

		public void OnItemSelected(String itemName)
		{
			ShowInventoryItemDetailsParams showInventoryParams = new ShowInventoryItemDetailsParams();
			showInventoryParams.itemId = itemName;

			parentGuildView.showInventoryItemDetailsPopupViewSignal.Dispatch(showInventoryParams);
		}

		public void OnGuildSelected(String guildId)
		{
			parentGuildView.showGuildDetailsPopupViewSignal.Dispatch(guildId);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		#endregion


		#region Event Handlers
		public void OnShowTierRewardsButton()
		{
			parentGuildView.ShowGuildTierRewards();
		}

		public void OnCancelButton()
		{
			Hide();
		}
		#endregion

	}
}
