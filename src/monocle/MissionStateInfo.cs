/*
 * Serializable per-mission progress; PopulateFromMissionInfo copies the id and keeps the best star
 * count, so stored 3 and received 2 stay 3.
 */
using System;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class MissionStateInfo
    {
        public string missionDefID;
        public int stars;

        public MissionStateInfo()
        {
        }

        public void PopulateFromMissionInfo(MissionInfo mi)
        {
            missionDefID = mi.missionDefID;
            stars = Math.Max(stars, mi.stars);
        }
    }
}
