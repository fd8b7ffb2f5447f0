/*
 * IslandPvPRulesService.cs
 * 
 * Data/ Rules 
 * Reads from CMS.
 * A class meant to interface with server side RTS tourney rules.
 */
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using LitJson;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// This class is responsible for exposing RTS tournament rules.
    /// </summary>
    public class IslandPvPRulesService
    {
        protected string version;
        protected int currentTierPopulated;

        public List<Color> difficultyColors = new List<Color>();

        public IslandPvPRulesService()
        {
        }

        //-----------------------------
        // Public methods
        //-----------------------------
        public IslandPvPRulesModel islandPvpRulesModel { get; set; }

        public void Read(string json, string newVersion)
        {
            Stopwatch st = Stopwatch.StartNew();
            // Replaces the whole model on each call; every getter below reads islandPvpRulesModel
            // and throws if Read has not run yet, since only the color list is initialized up
            // front.
            islandPvpRulesModel = JsonMapper.ToObject<IslandPvPRulesModel>(json);
            this.version = newVersion;
            // Cleared first so a second Read swaps the palette instead of appending to the old
            // one.
            difficultyColors.Clear();
            foreach(List<int> currentInts in islandPvpRulesModel.difficultyColors)
            {
                // Each entry must hold at least four 0-255 ints in RGBA order; for example [255,
                // 128, 0, 255] becomes (1, 0.502, 0, 1). A shorter entry throws.
                difficultyColors.Add(new Color((float)currentInts[0] / 255f, (float)currentInts[1] / 255f, (float)currentInts[2] / 255f, (float)currentInts[3] / 255f));
            }

            st.Reset();
            st.Start();
        }

        /// <summary>
        /// Difficulty is 1-based, so difficulty 1 maps to difficultyColors[0]. Out-of-range values,
        /// including 0, get magenta so they stand out on screen.
        /// </summary>
        public Color GetColorForTerritoryDifficulty(int difficulty)
        {
            int index = difficulty - 1;
            if(index >= 0 && index < difficultyColors.Count)
            {
                return difficultyColors[index];
            }

            return Color.magenta;
        }

        /// <summary>
        /// The six neighbour lookups use axial hex coordinates (q = column, r = row). Each returns
        /// null when no territory sits at the computed coordinate, such as at the map edge.
        /// </summary>
        public IslandTerritoryDefinition GetTerritoryUp(string topologyID, IslandTerritoryDefinition itd)
        {
            return GetTerritory(topologyID, itd.axialCoordinate.q, itd.axialCoordinate.r-1);
        }

        public IslandTerritoryDefinition GetTerritoryUpLeft(string topologyID, IslandTerritoryDefinition itd)
        {
            return GetTerritory(topologyID, itd.axialCoordinate.q-1, itd.axialCoordinate.r);
        }

        public IslandTerritoryDefinition GetTerritoryUpRight(string topologyID, IslandTerritoryDefinition itd)
        {
            return GetTerritory(topologyID, itd.axialCoordinate.q+1, itd.axialCoordinate.r-1);
        }

        public IslandTerritoryDefinition GetTerritoryDown(string topologyID, IslandTerritoryDefinition itd)
        {
            return GetTerritory(topologyID, itd.axialCoordinate.q, itd.axialCoordinate.r+1);
        }

        public IslandTerritoryDefinition GetTerritoryDownLeft(string topologyID, IslandTerritoryDefinition itd)
        {
            return GetTerritory(topologyID, itd.axialCoordinate.q-1, itd.axialCoordinate.r+1);
        }

        public IslandTerritoryDefinition GetTerritoryDownRight(string topologyID, IslandTerritoryDefinition itd)
        {
            return GetTerritory(topologyID, itd.axialCoordinate.q+1, itd.axialCoordinate.r);
        }
        
        public int GetNumberOfIslandTiers()
        {
            return islandPvpRulesModel.islandTiers.Count;
        }
        
        public int GetNumberOfIslandTopologies()
        {
            return islandPvpRulesModel.topologies.Count;
        }
        
        /// <summary>
        /// Returns null for an out-of-range index rather than throwing.
        /// </summary>
        public IslandTopologyDefinition GetIslandTopologyDefinition(int index)
        {
            if(index >= 0 && index < islandPvpRulesModel.topologies.Count)
            {
                return islandPvpRulesModel.topologies[index];
            }

            return null;
        }
        
        /// <summary>
        /// Linear search by ID. Logs an error and returns null when nothing matches; several
        /// callers below dereference the result without checking it.
        /// </summary>
        public IslandTopologyDefinition GetIslandTopologyDefinition(string topologyID)
        {
            for(int i = 0; i < islandPvpRulesModel.topologies.Count; i++)
            {
                IslandTopologyDefinition topology = islandPvpRulesModel.topologies[i];
                if(topology.topologyID.Equals (topologyID))
                    return topology;
            }

            Debug.LogError("GetIslandTopologyDefinition Failed! topologyID:" + topologyID);
            return null;
        }

        /// <summary>
        /// Looks up by list position; GetIslandTier looks up by the tierNumber field, and the two
        /// need not agree.
        /// </summary>
        public IslandTierDefinition GetIslandTierByIndex(int index)
        {
            if(index >= 0 && index < islandPvpRulesModel.islandTiers.Count)
            {
                return islandPvpRulesModel.islandTiers[index];
            }

            return null;
        }

        public IslandTierDefinition GetIslandTier(int tier)
        {
            for(int i = 0; i < islandPvpRulesModel.islandTiers.Count; i++)
            {
                IslandTierDefinition itd = islandPvpRulesModel.islandTiers[i];
                if(itd.tierNumber == tier)
                    return itd;
            }

            return null;
        }
        
        public string GetCollectRewardCurrency()
        {
            return islandPvpRulesModel.rewardCurrency;
        }
        
        public int GetMaxCollectRewardCurrency()
        {
            return islandPvpRulesModel.maxPendingRewardCurrencyAmount;
        }

        /// <summary>
        /// Returns null both when the territory name is unknown and, through GetTerritory, throws
        /// when the topology ID is unknown.
        /// </summary>
        public List<string> GetAdjacentTerritories(string topologyID, string hexName)
        {
            IslandTerritoryDefinition itd = GetTerritory(topologyID, hexName);

            if(itd != null)
            {
                return itd.adjacentTerritories;
            }
            return null;
        }

        public List<IslandTerritoryDefinition> GetIslandTerritoryDefinitions(string topologyID)
        {
            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);

            return itd.territoryDefinitions;
        }

        /// <summary>
        /// The first territory whose name matches wins if names repeat.
        /// </summary>
        public IslandTerritoryDefinition GetTerritory(string topologyID, string territoryName)
        {
            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);
            for(int i = 0; i < itd.territoryDefinitions.Count; i++)
            {
                IslandTerritoryDefinition td = itd.territoryDefinitions[i];
                if(td.territoryName.Equals(territoryName))
                    return td;
            }

            return null;
        }
        
        /// <summary>
        /// Unlike most lookups here, difficultyIndex is 0-based, so callers that hold a 1-based
        /// difficulty must subtract one.
        /// </summary>
        public IslandDifficultyDefinition GetIslandDifficultyDefinition(string topologyID, int difficultyIndex)
        {
            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);
            if(itd != null && difficultyIndex >= 0 && difficultyIndex < itd.territoryDifficulties.Count)
            {
                return itd.territoryDifficulties[difficultyIndex];
            }

            Debug.Log("GetIslandDifficultyDefinition Failed! topologyID:" + (itd != null ? itd.topologyID : topologyID) + " difficultyIndex:" + difficultyIndex);
            return null;
        }

        public IslandTerritoryDefinition GetTerritory(string topologyID, int column, int row)
        {
            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);
            for(int i = 0; i < itd.territoryDefinitions.Count; i++)
            {
                IslandTerritoryDefinition td = itd.territoryDefinitions[i];
                if(td.axialCoordinate.q == column && td.axialCoordinate.r == row)
                    return td;
            }
            return null;
        }

        // Daily Rewards
        // Each day a user owns a territory in the current active(the tier the user is in) tier/tierversion/topology.

        public string GetDurationRewardCurrency()
        {
            return islandPvpRulesModel.rewardCurrency;
        }
        
        /// <summary>
        /// Throws if the tier number is not defined, because GetIslandTier returns null. Returns an
        /// empty string when no tier version has that ID.
        /// </summary>
        public string GetActiveIslandTopologyID(string activeTierVersionID, int islandTier)
        {
            IslandTierDefinition tierDef = GetIslandTier(islandTier);
            
            for(int i = 0; i < tierDef.tierVersions.Count; i++)
            {
                if(tierDef.tierVersions[i].id.Equals(activeTierVersionID))
                {
                    return tierDef.tierVersions[i].referenceTopology;
                }
            }

            Debug.LogError("GetDefaultIslandTopologyID failed for island tier: " + islandTier);
            return string.Empty;
        }
        
        // I kind of want a IslandDifficultyRewards Object here, but we just return an int.
        public int GetDurationRewardForDifficulty(int islandTier, string activeTierVersionID, string topologyID, int difficulty)
        {
            // The difficulty is 1-based; difficulty 3 reads difficultyDailyRewards[2].
            int index = difficulty - 1;
            
            IslandTierDefinition tierDef = GetIslandTier(islandTier);
            
            for(int i = 0; i < tierDef.tierVersions.Count; i++)
            {
                IslandTierVersionDefinition tierVersion = tierDef.tierVersions[i];
                // A tier version counts only when both its ID and its reference topology match.
                // Among matches, the first one whose reward list covers the index wins.
                if(tierVersion.id.Equals(activeTierVersionID) && tierVersion.referenceTopology.Equals(topologyID))
                {
                    if(index >=0 && index < tierVersion.difficultyDailyRewards.Count)
                    {
                        return tierVersion.difficultyDailyRewards[index].rewardCurrencyPerPeriod;
                    }
                }
            }
            
            Debug.LogError("GetDurationRewardForDifficulty failed for island tier: " + islandTier + " activeTierVersionID:" + activeTierVersionID + " topologyID:" + topologyID  + " difficulty:" + difficulty);
            // Returns 0 when nothing matched, so callers cannot tell "no reward" from a lookup
            // failure except through the log.
            return 0;
        }

        // We get the reward(s) a player should get per day for owning a territory at a specific difficulty.
        public LootTableInfo GetDailyRewardForDifficulty(int islandTier, string activeTierVersionID, string topologyID, int difficulty)
        {
            int index = difficulty - 1;
            
            IslandTierDefinition tierDef = GetIslandTier(islandTier);
            
            for(int i = 0; i < tierDef.tierVersions.Count; i++)
            {
                IslandTierVersionDefinition tierVersion = tierDef.tierVersions[i];
                if(tierVersion.id.Equals(activeTierVersionID) && tierVersion.referenceTopology.Equals(topologyID))
                {
                    if(index >=0 && index < tierVersion.difficultyDailyRewards.Count)
                    {
                        return tierVersion.difficultyDailyRewards[index].dailyRewards;
                    }
                }
            }
            
            Debug.LogError("GetDailyRewardForDifficulty failed for island tier: " + islandTier + " activeTierVersionID:" + activeTierVersionID + " topologyID:" + topologyID  + " difficulty:" + difficulty);
            return null;
        }

        // Gets the number of players per territory we should have at this difficulty level  0 is undefined
        public int GetPlayersPerTerritoryAtDiffculty(string topologyID, int difficulty)
        {
            // Returns 0 for an out-of-range difficulty, including 0; a 0 result therefore means
            // undefined, not an empty territory.
            int index = difficulty - 1;

            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);
            if(index >=0 && index < itd.territoryDifficulties.Count)
            {
                return itd.territoryDifficulties[index].playersPerTerritory;
            }

            return 0;
        }
        
        /// <summary>
        /// Sums players only over territories whose difficulty is marked spawnable;
        /// GetPopulationForIsland below counts every territory.
        /// </summary>
        public int GetSpawnablePopulationForIsland(string topologyID)
        {
            int playerCount = 0;
            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);
            foreach(IslandTerritoryDefinition itdTD in itd.territoryDefinitions)
            {
                // Territory difficulty is 1-based and is converted to the 0-based index here. A
                // territory whose difficulty has no definition makes diffItdD null and throws on
                // the next line.
                IslandDifficultyDefinition diffItdD = GetIslandDifficultyDefinition(topologyID, itdTD.difficulty - 1);
                if(diffItdD.isSpawnable)
                {
                    playerCount += diffItdD.playersPerTerritory;
                }
            }
            return playerCount;
        }

        public int GetPopulationForIsland(string topologyID)
        {
            int playerCount = 0;
            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);
            foreach(IslandTerritoryDefinition itdTD in itd.territoryDefinitions)
            {
                IslandDifficultyDefinition diffItdD = GetIslandDifficultyDefinition(topologyID, itdTD.difficulty - 1);
                playerCount += diffItdD.playersPerTerritory;
            }
            return playerCount;
        }

        /// <summary>
        /// Takes a 1-based difficulty. Returns 0 when that difficulty has no definition. Example:
        /// three territories at difficulty 2 with playersPerTerritory 4 give 12.
        /// </summary>
        public int GetPopulationForDifficulty(string topologyID, int difficulty)
        {
            int playerCount = 0;
            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);
            IslandDifficultyDefinition diffItdD = GetIslandDifficultyDefinition(topologyID, difficulty - 1);

            if(diffItdD != null)
            {
                foreach(IslandTerritoryDefinition itdTD in itd.territoryDefinitions)
                {
                    if(itdTD.difficulty == difficulty)
                    {
                        playerCount += diffItdD.playersPerTerritory;
                    }
                }
            }

            return playerCount;
        }

        public int [] GetPopulationForIslandPerDifficulty(string topologyID)
        {
            IslandTopologyDefinition itd = GetIslandTopologyDefinition(topologyID);

            // Array slot k holds the total for difficulty k+1. A territory whose difficulty is
            // above the number of defined difficulties throws.
            int [] playersByTier = new int[itd.territoryDifficulties.Count];

            foreach(IslandTerritoryDefinition itdTD in itd.territoryDefinitions)
            {
                IslandDifficultyDefinition diffItdD = GetIslandDifficultyDefinition(topologyID, itdTD.difficulty - 1);
                playersByTier[itdTD.difficulty - 1] += diffItdD.playersPerTerritory;
            }

            return playersByTier;
        }
    }
}
