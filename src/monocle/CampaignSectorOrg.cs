/*
 * Groups a sector's normal and hard mission lists and forwards initialization and refresh to both.
 * Mission lookup searches the normal list first, so an ID found in both lists resolves to the
 * normal slot. It returns null when neither list has the ID.
 */
using UnityEngine;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class CampaignSectorOrg : MonoBehaviour
    {
        public Transform leftAlignmentNode;
        public Transform rightAlignmentNode;

        public CampaignMissionsListOrg normalMissionsListOrg;

        public CampaignMissionsListOrg hardMissionsListOrg;

        public void Initialize(Campaign3DView parentView, SectorDefinitionInfo normalSector, SectorDefinitionInfo hardSector)
        {
            normalMissionsListOrg.Initialize(parentView, normalSector);
            hardMissionsListOrg.Initialize(parentView, hardSector);
        }

        public CampaignMissionsOrg GetMissionOrg(string missionID)
        {
            var m = normalMissionsListOrg.GetMissionOrg(missionID);
            if (m != null)
            {
                return m;
            }
            return hardMissionsListOrg.GetMissionOrg(missionID);
        }

        public void Refresh()
        {
            normalMissionsListOrg.Refresh();
            hardMissionsListOrg.Refresh();
        } 
    }
}
