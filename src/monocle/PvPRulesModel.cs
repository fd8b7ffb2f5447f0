/*
 * Holds serializable PvP settings with reward tiers and leaderboard dummy ids. attemptTicket is a
 * FreeTicket, so attempt caps and the reset and hurry prices come from its fields and cost
 * methods.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class RewardsEntryDefinition
    {
        public int? minRank;
        public LootTableInfo lootTable;
    }

    [Serializable]
    public class LeaderboardDummyDefinition
    {
        public string id;
    }

    [Serializable]
    public class PvPRulesModel
    {
        public string version;

        /// <summary>
        /// No default instance is created here, so this stays null until assigned.
        /// </summary>
        public FreeTicket attemptTicket { get; set; }

        public bool pvpIsEnabled;

        public int rewardInboxItemValidForHours { get; set; }

        public int pvpBattleExpiryTimeSeconds { get; set; }

        public int pvpBattleExpiryGracePeriodSeconds { get; set; }

        public int pvpRequiredPlayerLevel { get; set; }

        public int pvpActivityLogPollFrequencyInSeconds { get; set; }

        public int pvpScoringResetHour { get; set; }

        public string pvpStoreProductID { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is non-null right after construction.
        /// </summary>
        public List<LeaderboardDummyDefinition> leaderboardDummyDefinitions = new List<LeaderboardDummyDefinition>();
    }
}
