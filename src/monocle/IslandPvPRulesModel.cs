/*
 * Holds serializable island PvP config. The top model holds reward-inbox settings, topologies and
 * tiers. A topology lists difficulties and hex territories. A tier lists versions that carry
 * per-difficulty rewards and dummy player ids. Each definition type has a copy constructor that
 * builds new nested lists and objects, so editing a copy leaves the source's lists unchanged.
 * Strings are shared, since they are immutable. IslandTierDefinition's copy constructor differs
 * from the others: it starts one fresh version instead of copying the source's versions.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class IslandDifficultyDefinition
    {
        public int playersPerTerritory;

        public bool isSpawnable;

        public IslandDifficultyDefinition()
        {
        }

        public IslandDifficultyDefinition( IslandDifficultyDefinition copySource, int difficultyIndex )
        {
            playersPerTerritory = copySource.playersPerTerritory;
            isSpawnable = copySource.isSpawnable;
        }
    }
    [Serializable]
    public class IslandTopologyDefinition
    {
        public string topologyID;

        public List<IslandDifficultyDefinition> territoryDifficulties = new List<IslandDifficultyDefinition>();

        public List<IslandTerritoryDefinition> territoryDefinitions = new List<IslandTerritoryDefinition>();

        public IslandTopologyDefinition()
        {
        }

        /// <summary>
        /// Copies both lists element by element through the element copy constructors, keeping each
        /// entry at the same index it had in the source.
        /// </summary>
        public IslandTopologyDefinition(IslandTopologyDefinition copySource)
        {
            topologyID = copySource.topologyID;

            for (int i = 0; i < copySource.territoryDifficulties.Count; ++i)
            {
                var copy = new IslandDifficultyDefinition(copySource.territoryDifficulties[i], i);
                territoryDifficulties.Add(copy);
            }


            for (int i = 0; i < copySource.territoryDefinitions.Count; ++i)
            {
                var copy = new IslandTerritoryDefinition(copySource.territoryDefinitions[i]);
                territoryDefinitions.Add(copy);
            }
        }
    }

    [Serializable]
    public class IslandTerritoryDefinition
    {
        public string territoryName;

        public int difficulty;

        public HexAxialCoordinate axialCoordinate;

        public List<string> adjacentTerritories = new List<string>();

        public IslandTerritoryDefinition()
        {
        }


        public IslandTerritoryDefinition(IslandTerritoryDefinition copySource)
        {
            this.territoryName = copySource.territoryName;
            this.difficulty = copySource.difficulty;
            // Builds a new HexAxialCoordinate from q and r, so the copy holds its own coordinate
            // object instead of sharing the source's.
            this.axialCoordinate = new HexAxialCoordinate(copySource.axialCoordinate.q, copySource.axialCoordinate.r);

            // Copies the neighbor names into this instance's own list, so changing adjacency on
            // the copy leaves the source unchanged.
            for (int i = 0; i < copySource.adjacentTerritories.Count; ++i)
            {
                this.adjacentTerritories.Add(copySource.adjacentTerritories[i]);
            }
        }
    }

    [Serializable]
    public class IslandDifficultyRewardsDefinition
    {
        public int rewardCurrencyPerPeriod;

        public LootTableInfo dailyRewards = new LootTableInfo();

        public IslandDifficultyRewardsDefinition()
        {
        }

        public IslandDifficultyRewardsDefinition(IslandDifficultyRewardsDefinition copySource)
        {
            this.rewardCurrencyPerPeriod = copySource.rewardCurrencyPerPeriod;
            // Uses LootTableInfo's copy constructor, so the rewards object is a new instance
            // rather than the source's.
            this.dailyRewards = new LootTableInfo(copySource.dailyRewards);
        }
    }


    [Serializable]
    public class IslandTierVersionDefinition
    {
        /// <summary>
        /// New versions start with id "new" and an empty referenceTopology.
        /// </summary>
        public string id = "new";

        public string referenceTopology = string.Empty;

        public List<IslandDifficultyRewardsDefinition> difficultyDailyRewards = new List<IslandDifficultyRewardsDefinition>();

        public List<List<string>> dummyPlayerIds = new List<List<string>>();

        public IslandTierVersionDefinition()
        {

        }

        public IslandTierVersionDefinition(IslandTierVersionDefinition copySource)
        {
            this.id = copySource.id;
            this.referenceTopology = copySource.referenceTopology;

            for (int i = 0; i < copySource.difficultyDailyRewards.Count; ++i)
            {
                var dr = new IslandDifficultyRewardsDefinition(copySource.difficultyDailyRewards[i]);
                this.difficultyDailyRewards.Add(dr);
            }

            // The field initializer already made an empty list, and clearing it ensures the copy
            // holds exactly the source's groups. Each inner list is copied as well, so the copy's
            // id groups do not share lists with the source.
            dummyPlayerIds.Clear();
            foreach (var ids in copySource.dummyPlayerIds)
            {
                var idsCopy = new List<string>(ids);
                dummyPlayerIds.Add(idsCopy);
            }
        }
    }

    [Serializable]
    public class IslandTierDefinition
    {
        public int tierNumber;
        public int rewardPeriodDurationSeconds;
        public int promotionTrophyThreshold;

        public string activeTierVersionID = string.Empty;

        // This Tier Definition script must contain at least one tier version, so the code can get
        // some example data to populate tierVersions when the only thing we have to work with is the
        // currently selected version ID.
        public List<IslandTierVersionDefinition> tierVersions = new List<IslandTierVersionDefinition>();

        public IslandTierDefinition()
        {
        }

        /// <summary>
        /// Copies the scalar settings and the active version id but not tierVersions.
        /// copySource.tierVersions must hold at least one version, or indexing [0] below throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IslandTierDefinition(IslandTierDefinition copySource)
        {
            this.tierNumber = copySource.tierNumber;
            this.rewardPeriodDurationSeconds = copySource.rewardPeriodDurationSeconds;
            this.promotionTrophyThreshold = copySource.promotionTrophyThreshold;

            this.activeTierVersionID = copySource.activeTierVersionID;

            // Add at least one tier version per tier.
            var def = new IslandTierVersionDefinition();

            // And attach the reference topology from the first tier defintion from the source.
            // This only works for new tiers copied from existing tiers.
            def.referenceTopology = copySource.tierVersions[0].referenceTopology;

            // And add the rewards for the missing difficulty level
            def.difficultyDailyRewards.Add(new IslandDifficultyRewardsDefinition());
            // The resulting tier holds exactly one version, with id "new" and a single default
            // rewards entry.
            this.tierVersions.Add(def);
        }
    }

    [Serializable]
    public class IslandPvPRulesModel
    {
        public string version;

        public string rewardCurrency;

        public int maxPendingRewardCurrencyAmount;


        public int rewardInboxItemValidForHours;

        public string rewardInboxItemTitleLocKey;

        public string rewardInboxItemSenderLocKey;

        public string rewardInboxItemBodyLocKey;

        public List<List<int>> difficultyColors = new List<List<int>>();

        public List<IslandTopologyDefinition> topologies = new List<IslandTopologyDefinition>();

        /// <summary>
        /// Starts as an empty list, like topologies and difficultyColors, so these lists are
        /// non-null right after construction.
        /// </summary>
        public List<IslandTierDefinition> islandTiers = new List<IslandTierDefinition>();
    }
}
