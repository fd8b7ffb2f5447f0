/*
 * Binds a sector's mission definitions, in the order the campaign service returns them, to the
 * mission slots found among this object's children. Slots past the mission count get null and hide
 * themselves. When no sector is given, every slot gets null. Lookup by ID and refresh both walk
 * the same slot array, so Initialize must run before either.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class CampaignMissionsListOrg : MonoBehaviour
    {
        public CampaignMissionsOrg[] campaignMissionOrgs;

        private Campaign3DView myParentView;
        private SectorDefinitionInfo mySector;

        public void Initialize(Campaign3DView parentView, SectorDefinitionInfo sector)
        {
            // Inactive children are included, so slots hidden by an earlier null binding are found
            // and rebound.
            campaignMissionOrgs = GetComponentsInChildren<CampaignMissionsOrg>(true);

            if (sector == null)
            {
                for (int missionChildID = 0; missionChildID < campaignMissionOrgs.Length; missionChildID++)
                {
                    campaignMissionOrgs[missionChildID].Initialize(parentView, null);
                }
            }
            else
            {
                IEnumerable<MissionDefinitionInfo> campaignMissions = parentView.campaignsService.GetMissions(sector.id);
                for (int missionChildID = 0; missionChildID < campaignMissionOrgs.Length; missionChildID++)
                {
                    // Slots are matched to missions by position. With 3 missions and 5 slots,
                    // slots 0 to 2 get missions 0 to 2, and slots 3 and 4 get null.
                    if (missionChildID < campaignMissions.Count())
                    {
                        campaignMissionOrgs[missionChildID].Initialize(parentView, campaignMissions.ElementAt(missionChildID));
                    }
                    else
                    {
                        campaignMissionOrgs[missionChildID].Initialize(parentView, null);
                    }
                }                
            }
            // Runs after every slot is bound, so the locked and unlocked models reflect the
            // player's current progress.
            Refresh();
        }

        public CampaignMissionsOrg GetMissionOrg(string missionID)
        {
            for (int missionChildID = 0; missionChildID < campaignMissionOrgs.Length; missionChildID++)
            {
                // Empty slots hold no definition and are skipped. The first match wins, and null
                // is returned when no bound slot has the ID.
                if (campaignMissionOrgs[missionChildID].myMissionDefinitionInfo != null &&
                    campaignMissionOrgs[missionChildID].myMissionDefinitionInfo.id.Equals(missionID))
                {
                    return campaignMissionOrgs[missionChildID];
                }
            }
            return null;
        }

        public void Refresh()
        {
            foreach (var orgs in campaignMissionOrgs)
            {
                orgs.Refresh();
            }
        }
    }
}
