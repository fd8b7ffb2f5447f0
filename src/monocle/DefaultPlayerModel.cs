/*
 * Aggregates player state: profile info, inventory keyed by string, missions, owned cards, quests,
 * PvP rank fields, and purchase, reward and daily-quest tracking. The constructor creates the
 * profile and the main collections. The purchase-count dictionaries and guildInfo start null until
 * they are assigned. UpdateGuildInfo is the only place in the class that sets guildInfo, and it
 * keeps the guild id and name on playerInfo in step with it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class DefaultPlayerModel : IPlayerModel
    {
        public PlayerInfo playerInfo;
		public Dictionary<string, InventoryStateInfo> inventory;
		public List<MissionStateInfo> missions;
        public List<CardStateInfo> cardsList;
        public Dictionary<string, List<string>> priorSquads;    // Not sent to the server.
        public List<QuestProgressInfo> quests;
        public long leaderboardRank;

        public long islandPvPRank;
        public string islandPvPTerritoryName;
        public int islandPvPTier;
        public long islandPvPShardID;

        public string islandPvPTierVersion;
        /// <summary>
        /// Nullable, so a time that was never set stays distinct from any real time.
        /// </summary>
        public DateTime? islandPvPCollectionFullAtTime;

        public DefaultPlayerModel()
        {
            playerInfo = new PlayerInfo();
            inventory = new Dictionary<string, InventoryStateInfo>();
            missions = new List<MissionStateInfo>();
            cardsList = new List<CardStateInfo>();
            priorSquads = new Dictionary<string, List<string>>();
            quests = new List<QuestProgressInfo>();
            // Created here although the field is declared further down, so it is never null after
            // construction.
            topLeaderboardEntries = new List<PvpLeaderboardEntryInfo>();
        }

        /// <summary>
        /// The private setter means only UpdateGuildInfo can change it from within this class.
        /// </summary>
        public GuildInfo guildInfo { get; private set; }

        // Used to track purchases for daily allotment use, reset daily with #lastDailyPurchaseCountResetDate
        public Dictionary<string, int> dailyPurchaseCounts { get; set; }
        public DateTime? lastDailyPurchaseCountResetDate { get; set; }

        // Used to track purchases for lifetime allotment use, never reset
        public Dictionary<string, int> lifetimePurchaseCounts { get; set; }

        public int numDailyRewardsClaimed { get; set; }
        public DateTime? lastDailyRewardClaimedDate { get; set; }

        public int dailyQuestPlayerLevel { get; set; }
        public DateTime? dailyQuestPlayerLevelLastReset { get; set; }
        
        public bool isBoundToGPGS { get; set; }
        public bool isBoundToGameCenter { get; set; }
        public bool isBoundToFacebook { get; set; }

        // Used to track pvp top 10 personal best entries. No need to serialize this, it'll be set on boot.
        public List<PvpLeaderboardEntryInfo> topLeaderboardEntries;

        /// <summary>
        /// With a guild, copies its id and passes its name through SetCleanGuildName. With null,
        /// both playerInfo fields become empty strings, not null.
        /// </summary>
        public void UpdateGuildInfo(GuildInfo gi)
        {
            guildInfo = gi;
            if(guildInfo != null)
            {
                playerInfo.guildID = gi.id;
                playerInfo.SetCleanGuildName(gi.name);
            }
            else
            {
                playerInfo.guildID = String.Empty;
                playerInfo.guildName = String.Empty;
            }
        }
    }
}
