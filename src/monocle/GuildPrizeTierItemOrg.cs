/*
 * Fills one prize tier row of a guild leaderboard with a rank range label and a fixed set of
 * reward slots, one per loot table entry, hiding unused slots. The label is built from the
 * previous tier's minimum rank and this tier's minimum rank. Populate must run before any reward
 * is tapped, because OnItemSelected uses the parent view stored there to dispatch the item details
 * popup signal.
 */
using UnityEngine;
using TMPro;
using System;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class GuildPrizeTierItemOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text tierNumberLabel;
        [SerializeField] private SimulateRewardsItemOrg[] rewards;

        private GuildViewPopups parentGuildView = null;

        public void Populate(GuildViewPopups parentView, int? prevTierMinRank, GuildLeaderboardRewardTier rewardTier)
        {
            parentGuildView = parentView;

            // Tier Number Populate
            if (prevTierMinRank != null && rewardTier.minRank != null)
            {
                // Example: a previous minRank of 3 and this minRank of 10 gives "4-10", while a
                // previous minRank of 9 and this minRank of 10 gives "10", since that range holds
                // a single rank.
                if (prevTierMinRank.Value + 1 < (int)rewardTier.minRank)
                    tierNumberLabel.text = (prevTierMinRank.Value + 1) + "-" + rewardTier.minRank;
                else
                    tierNumberLabel.text = "" + rewardTier.minRank;
            }
            else if (prevTierMinRank != null)
                tierNumberLabel.text = (prevTierMinRank.Value + 1) + "-";
            else if (rewardTier.minRank != null)
                tierNumberLabel.text = "" + rewardTier.minRank;
            else
                tierNumberLabel.text = "??";

            // Rewards Populate
            for (int i = 0; i < rewards.Length; i ++)
            {
                // Loot entries beyond the number of slots are not shown.
                if (i < rewardTier.lootTable.entries.Count)
                {
                    // Only the first entry of each loot table group is displayed.
                    LootTableEntryInfo lt = rewardTier.lootTable.entries[i][0];
                    RewardsItemOrgParams parms = new RewardsItemOrgParams();
                    parms.assetsMgtService = parentGuildView.assetsMgtService;
                    parms.itemName = lt.itemName;
                    parms.itemQuantity = lt.itemQuantity;
                    // Tapping a reward sends its item name to OnItemSelected, which opens the
                    // details popup for that item.
                    parms.buttonCallback = OnItemSelected;
                    parms.playerService = parentGuildView.playerService;
                    rewards[i].Populate(parms);
                    rewards[i].gameObject.SetActive(true);
                }
                else
                    rewards[i].gameObject.SetActive(false);
            }
        }

        public void OnItemSelected(string itemName)
        {
            ShowInventoryItemDetailsParams popSetup = new ShowInventoryItemDetailsParams();
            popSetup.itemId = itemName;
            parentGuildView.showInventoryItemDetailsPopupViewSignal.Dispatch(popSetup);
        }
    }
}
