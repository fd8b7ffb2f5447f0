using System;
using System.Collections.Generic;
using System.Linq;

using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	//Response from a UserRequest containing all vital information about the player
	public class GetPlayerResponse : BaseResponse {
		/// <summary>
		/// Collections start empty; the dictionaries not created here, such as
		/// islandSetsByTerritory and dailyPurchaseCounts, may be null.
		/// </summary>
		public GetPlayerResponse() {
			inventory = new List<InventoryInfo>();
			cards = new List<CardInfo>();
			missions = new List<MissionStateInfo>();
			priorSquads = new Dictionary<string, List<string>>();
			quests = new List<QuestProgressInfo>();
			ftueProgress = new List<FtueProgressInfo>();
		}

		//The server assigned ID of the player.
		public string id { get; set; }

		//The player display name.
		public string name { get; set; }

		//Player's current level.
		public int level { get; set; }

		//A 12-digit identifier for this particular player. Relevant for new hardware processing - it is via
		//friend code, if you submit the same hardware identifier as it assumed the player is logging in from
		//a new device and will merge accordingly. (As in, you won't create a new account.)
		public string friendCode { get; set; }

		//A flag indicating whether this player is a participant in Island PvP, which requires accepting a legal TOS.
		public bool isRegisteredForIslandPvP { get; set; }

		///A flag indicating whether this player should be considered banned and unable to access the API
		public bool banned { get; set; }

		/// A flag indicating whether this player should be considered in maintenance mode
		/// This flag will be deprecated before 2017-12-31.  Applications using this flag must migrate to
		/// using the 'maintenanceMode' object available in the GetConfigurationResponse endpoint.
		public bool maintenanceMode { get; set; }

		//The date that the player was-last recorded actively interacting with the API
		//Informational only, may be used for debug logging on the client.
		public DateTime? lastActiveDate { get; set; }

		//The island tier number that this player is associated with, or null if the player is currently unregistered in Island PvP
		public int? islandPvpTierNumber { get; set; }

		//The id of the shard instance the player is participating in, or null if the player is cucrrently unregistered in Island PvP
		public long? islandPvpShardID { get; set; }

		//The default rank the player is participating in, or null if the player is currently unregistered in Island PvP
		public long? islandPvpRank { get; set; }

		//The version of the tier instance the player is participating in
		public string islandPvpTierVersion { get; set; }

		//A map of territory names to the set of each the player is controlling
		public Dictionary<string, string> islandSetsByTerritory { get; set; }

		//The quantities of resources this player owns
		public List<InventoryInfo> inventory { get; set; }

		//All club cards known by this player (i.e., those they have instantiated by unlocking cards)
		public List<CardInfo> cards { get; set; }

		//All currently known mission/achievement/tally states and their progress
		public List<MissionStateInfo> missions { get; set; }

		/// <summary>
		/// Null when the player has no guild.
		/// </summary>
		public GuildInfo guild { get; set; }
		public Dictionary<string, List<string>> priorSquads { get; set; }

		//Any quest states the player believes should be checked automatically at every engine build
		public List<QuestProgressInfo> quests { get; set; }

		/// <summary>
		/// Null unless a battle is in progress.
		/// </summary>
		public BattleInfo currentBattle { get; set; }
		public List<FtueProgressInfo> ftueProgress { get; set; }

		/// <summary>
		/// Counts claims in the current cycle, together with the last claim date.
		/// </summary>
		public int numDailyRewardsClaimed { get; set; }
		public DateTime? lastDailyRewardClaimedDate { get; set; }

		/// <summary>
		/// Keyed by item ID; reset with lastDailyPurchaseCountResetDate.
		/// </summary>
		public Dictionary<string, int> dailyPurchaseCounts { get; set; }
		public DateTime? lastDailyPurchaseCountResetDate { get; set; } //may allow a ShipmentStore purchase limit UI to detect if it
		//should clear it's own cache of daily purchase counts by subtracting 24 hours from the current time and see if it
		//is later than this stamp (indicating the end of a 24 hour day)

		public Dictionary<string, int> lifetimePurchaseCounts { get; set; } //Tracks the lifetime purchase counts
		/// <summary>
		/// Index 0 is always ANONYMOUS, so a list of count 1 means no external binding.
		/// </summary>
		public List<AuthResponse.ExternalIdProvier> boundAccounts { get; set; } //includes Anonymous at index 0

		/// <summary>
		/// Quest level and reset date, matching GetQuestsResponse.
		/// </summary>
		public int dailyQuestPlayerLevel { get; set; }
		public DateTime? dailyQuestPlayerLevelLastReset { get; set; }
	}
}
