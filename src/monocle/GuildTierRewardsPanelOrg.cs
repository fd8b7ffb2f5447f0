/*
 * Fills a scrolling list with one item per guild leaderboard reward tier from the rules service,
 * then scrolls to the top. Each item receives the previous tier's minRank, or null for the first
 * tier. With tiers at minRank 1, 5 and 10, the items get null, 1 and 5.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	public class GuildTierRewardsPanelOrg : MonoBehaviour
	{
		[SerializeField]
		ScrollRect scrollRect;

		[SerializeField]
		GameObject contentParent;

		[SerializeField]
		GuildPrizeTierItemOrg guildPrizeTierItemOrgPrefab;

		GuildViewPopups parentView;

		public void Show(GuildViewPopups parent)
		{
			parentView = parent;
			for(int i = 0; i < contentParent.transform.childCount; i++)
			{
				Destroy(contentParent.transform.GetChild(i).gameObject);
			}
			List<GuildLeaderboardRewardTier> rewardTiers = parentView.guildRulesService.GetGuildsLeaderboardRewards();

			gameObject.SetActive(true);

			int? previousMinRank = null;
			for(int i = 0; i < rewardTiers.Count; i++)
			{
				GuildLeaderboardRewardTier tierRewards = rewardTiers[i];
				GuildPrizeTierItemOrg item = ((GuildPrizeTierItemOrg)Instantiate(guildPrizeTierItemOrgPrefab));
				item.transform.SetParent(contentParent.transform);
				item.transform.localScale = Vector3.one;
				item.Populate(parentView, previousMinRank, tierRewards);

				previousMinRank = tierRewards.minRank;
			}
			// A normalized vertical position of 1 is the top of the ScrollRect.
			scrollRect.verticalNormalizedPosition = 1f;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnCancelButton()
		{
			// Cancel hides the parent popups view, not only this panel.
			parentView.Hide();
		}
	}
}
