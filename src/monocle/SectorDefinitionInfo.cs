/*
 * Serializable sector data: owning campaign id, borrowable card ids, cost options, a base borrow
 * reward quantity and a required player level.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class SectorDefinitionInfo
    {
        public String id;
        public String campaignID;
        public List<string> borrowableCards = new List<string>();
        public List<CostOptionInfo> cost;
        public int baseBorrowRewardQuantity { get; set; }
        public int requiredPlayerLevel;                         //Required player level to play any mission within this sector

        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public SectorDefinitionInfo()
        {
            cost = new List<CostOptionInfo>();
        }
    }
}
