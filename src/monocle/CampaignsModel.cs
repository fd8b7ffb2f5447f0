/*
 * Serializable container for campaign, sector and mission definitions and a string-to-string
 * lastMissions map.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class CampaignsModel
    {
        public String version;
        public List<CampaignDefinitionInfo> campaigns;
        public List<SectorDefinitionInfo> sectors;
        public List<MissionDefinitionInfo> missions;
        public Dictionary<string, string> lastMissions;

        /// <summary>
        /// All four collections start empty rather than null, so a freshly built model can be
        /// filled or iterated without null checks.
        /// </summary>
        public CampaignsModel()
        {
            campaigns = new List<CampaignDefinitionInfo>();
            sectors = new List<SectorDefinitionInfo>();
            missions = new List<MissionDefinitionInfo>();
            lastMissions = new Dictionary<string, string>();
        }
    }
}
