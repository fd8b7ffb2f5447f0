/*
 * Shows one PvP reward tier: its index, the rank range it covers and one reward slot per loot
 * table entry. The range starts one past the previous tier's minRank, which the caller passes in
 * as prevMinRank.
 */
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.combat;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class PvPRewardsTierItem : MonoBehaviour
	{
		[SerializeField]
		Text tierLabel;
		[SerializeField]
		Text rankLabel;
		[SerializeField]
		BattleRewardsItemOrg[] battleRewardsItems;

		public void Populate(MonocleAssetsManagementService assetsMgtService, PlayerService playerService, int prevMinRank, RewardsEntryDefinition tierRewardEntry, int rewardTierIndex, BattleRewardsItemTooltipOrg tooltipOrg)
		{
			int thisMinRank = prevMinRank + 1;
			rankLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.TierRewards");
			rankLabel.text += "\n" + LocalizationManager.GetInstance().GetString("kLang_PvP.Rank") + ": ";
			// With prevMinRank 10 and minRank 25 the label reads "11 - 25"; if minRank is not
			// above 11 only minRank is shown, and a null minRank gives the open range "11 - ".
			if (tierRewardEntry.minRank != null)
			{
				if (thisMinRank > 0 && thisMinRank < tierRewardEntry.minRank.Value)
					rankLabel.text += thisMinRank + " - " + tierRewardEntry.minRank.Value;
				else
					rankLabel.text += tierRewardEntry.minRank.Value;
			}
			else
				rankLabel.text += thisMinRank + " - ";
			tierLabel.text = rewardTierIndex.ToString();

			// Slots past the loot table's entry count are hidden.
			for (int i = 0; i < battleRewardsItems.Length; i++)
			{
				if (i < tierRewardEntry.lootTable.entries.Count)
				{
					//Each entry can contain 1 or more items.
					//But for Outpost PvP rewards tier, only 1 reward item should be registered, all with single entries.
					List<LootTableEntryInfo> entryList = tierRewardEntry.lootTable.entries[i];
					// Only the first item of each entry is shown, so an entry holding several
					// items displays just its first one.
					LootTableEntryInfo entryInfo = entryList[0];
					battleRewardsItems[i].gameObject.SetActive(true);
					battleRewardsItems[i].Populate(assetsMgtService, playerService, entryInfo.itemName, entryInfo.itemQuantity, OnItemButton, tooltipOrg);
				}
				else
				{
					battleRewardsItems[i].gameObject.SetActive(false);
				}
			}
		}

		public void OnItemButton(string itemName)
		{
			Debug.Log("OnItemButton:" + itemName);
		}
	}
}
