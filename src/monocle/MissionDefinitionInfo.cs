/*
 * Serializable mission data: enemies per wave with their card levels and types, prerequisite ids,
 * loot tables and entry requirements. Two helpers read the repeat rewards loot table, whose
 * entries are groups of weighted item entries. One sums the item's best quantity in each group;
 * the other returns the item's weight share in the first group that contains it.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class MissionEnemyInfo
    {
        public enum MissionEnemyTypes { Invalid, Normal, Minion, Boss, Tutorial };

        public string cardDefinitionID;
        public int cardLevel = 1;
        public int evoLevel = 1;
        /// <summary>
        /// The enemy type is stored as the enum's name string, starting as "Invalid".
        /// </summary>
        public string enemyType = MissionEnemyTypes.Invalid.ToString();

        public MissionEnemyInfo()
        {

        }

        /// <summary>
        /// Copy constructor; a null source leaves the defaults in place (level 1, evo 1,
        /// "Invalid").
        /// </summary>
        public MissionEnemyInfo(MissionEnemyInfo source)
        {
            if (source != null)
            {
                this.cardDefinitionID = source.cardDefinitionID;
                this.cardLevel = source.cardLevel;
                this.enemyType = source.enemyType;
                this.evoLevel = source.evoLevel;
            }
        }
    }

    [Serializable]
    public class MissionDefinitionInfo
    {
        public String id;
        public String sectorID;
        public List<String> prerequisites = new List<string>();
        /// <summary>
        /// The outer list is the waves and each inner list holds that wave's enemies.
        /// </summary>
        public List<List<MissionEnemyInfo>> enemiesPerWave = new List<List<MissionEnemyInfo>>();
        public string missionSetPiece;
        public LootTableInfo firstTimeRewardsLootTable;
        public LootTableInfo rewardsLootTable;
        public int minLevel;
        public int minEvo;
        public int minCharacters;
        public List<string> requiredTags;

        public MissionDefinitionInfo()
        {
        }

        public int GetPotentialItemRewardQty(String itemID)
        {
            if (rewardsLootTable == null || rewardsLootTable.entries == null)
            {
                return 0;
            }

            int total = 0;

            // Looking at the inventory entries in each group
            foreach (List<LootTableEntryInfo> group in rewardsLootTable.entries)
            {
                // Only the largest matching quantity in a group counts. For example, matching
                // entries of 2 and 5 in one group and 3 in another give 5 + 3 = 8.
                int groupHighest = 0;

                // go through each entry and see if we have a match
                foreach (LootTableEntryInfo e in group)
                {
                    if (e.itemName.Equals(itemID))
                    {
                        groupHighest = Mathf.Max(groupHighest, e.itemQuantity);
                    }
                }

                total += groupHighest;
            }

            return total;
        }

        //This method will return the chance of item reward.
        public float GetPotentialItemRewardPct(string itemID)
        {
            if (rewardsLootTable == null || rewardsLootTable.entries == null)
            {
                return 0.0f;
            }

            // Returns from the first group that holds the item and ignores all later groups. For
            // example, weights 1, 3 (the item) and 4 give 3 / 8 = 0.375.
            foreach (List<LootTableEntryInfo> group in rewardsLootTable.entries)
            {
                float totalWeight = 0;
                float itemWeight = 0;
                bool itemFound = false;

                foreach (LootTableEntryInfo e in group)
                {
                    totalWeight += e.weight;

                    if (e.itemName.Equals(itemID))
                    {
                        itemWeight += e.weight;
                        itemFound = true;
                    }
                }
                if (itemFound)
                {
                    return itemWeight / totalWeight;
                }
            }
            return 0.0f;
        }
    }
}
