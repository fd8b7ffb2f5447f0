/*
 * Parameters naming a campaign, sector and mission, handed to a view as IViewParams.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class CampaignViewParams : IViewParams
    {
        public string campaignID;
        public string sectorID;
        public string missionID;
    }
}
