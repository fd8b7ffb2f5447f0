/*
 * Serializable holder for one daily reward's private array of loot tables.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class DailyRewardEntryInfo
    {
        private LootTableInfo[] rewardsList;
       
    }
}
