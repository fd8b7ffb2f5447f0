/*
 * Forwards each of three wall buttons to the territory map, asking it to disable one adjacency
 * direction of this button's hex.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class PvPIslandWallButtonsOrg : MonoBehaviour
    {
        public void OnTopButton()
        {
            parentTerritoryMap.DisableTopAdjacency(myHexOrg);
        }

        public void OnTopButtonR()
        {
            parentTerritoryMap.DisableTopRAdjacency(myHexOrg);
        }

        public void OnTopButtonL()
        {
            parentTerritoryMap.DisableTopLAdjacency(myHexOrg);
        }

        /// <summary>
        /// Both must be set before any button fires.
        /// </summary>
        public IE_TerritoryMap parentTerritoryMap;
        public PvPIslandHexOrg myHexOrg;
    }
}
