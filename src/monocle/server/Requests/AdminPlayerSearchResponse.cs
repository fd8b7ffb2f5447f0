/*
 * An admin player search returns a list of AdminPlayerInfo records. Each record is a flat snapshot
 * of one player's profile, Island PvP standing, holdings, guild and status flags.
 */
using System.Collections.Generic;

using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class AdminPlayerSearchResponse : BaseResponse {
		/// <summary>
		/// Initialized inline, so a search with no matches still carries an empty list.
		/// </summary>
		public List<AdminPlayerInfo> results = new List<AdminPlayerInfo>();
	}

	public class AdminPlayerInfo {
		public string id;
		public string name;

		public int level;
		public string friendCode;

		public Dictionary<string, List<string>> externalIDs;

		//island stuff
		public bool isRegisteredForIslandPvP;
		public int? islandPvpTierNumber;
		public long? islandPvpShardID;
		public long? islandPvpRank;

		public List<InventoryInfo> inventory;
		public List<CardInfo> cards;
		public List<MissionStateInfo> missions;
		public GuildInfo guild;
		public Dictionary<string, List<string>> priorSquads;

		public System.DateTime? lastActiveDate;

		public bool banned;
		public bool maintenanceMode;

		public List<QuestProgressInfo> quests;

		/// <summary>
		/// Starts every collection empty, so a player with no inventory, cards, missions, squads,
		/// quests or external IDs gets empty collections, not null. The guild, the nullable PvP
		/// fields and lastActiveDate stay null.
		/// </summary>
		public AdminPlayerInfo() {
			externalIDs = new Dictionary<string, List<string>>();
			inventory = new List<InventoryInfo>();
			cards = new List<CardInfo>();
			missions = new List<MissionStateInfo>();
			priorSquads = new Dictionary<string, List<string>>();
			quests = new List<QuestProgressInfo>();
		}
	}
}
