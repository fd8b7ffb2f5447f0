/*
 * Carries the data passed when the 3D PvP view is shown: island tier, topology ID and leaderboard
 * entries grouped by territory key.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class PvP3DViewParams : IViewParams
    {
        public int islandTier;
        public string usedTopologyID;
        public Dictionary<string, List<PvpLeaderboardEntryInfo>> playersPerTerritory;
    }
}
