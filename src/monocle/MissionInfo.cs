using System;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// A mission's state as the server reports it after a mission ends.
    /// </summary>
    [Serializable]
    public class MissionInfo
    {
        public string missionDefID;
        public int stars;
    }
}
