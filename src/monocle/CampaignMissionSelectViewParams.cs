/*
 * Holds the campaign, sector and mission IDs that the mission-select view is shown with.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class CampaignMissionSelectViewParams : IViewParams
    {
		public string campaignID;
		public string sectorID;
		public string missionID;
		public CampaignMissionSelectViewParams() { }
	}
}
