/*
 * Versioned daily reward data with a nested list of loot tables; the field initializer and the
 * constructor both leave it as an empty, non-null list.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class DailyRewardsRulesModel
    {
        public string version = "__defaultversion__";
        public List<List<LootTableInfo>> rewardsByMonth = new List<List<LootTableInfo>>();

        public DailyRewardsRulesModel()
        {
            rewardsByMonth = new List<List<LootTableInfo>>();
        }
    }
}
