/*
 * Holds serializable guild settings: creation cost, member and admin caps, name and motto limits,
 * and leaderboard reward tiers that pair an optional minimum rank with a loot table.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class GuildLeaderboardRewardTier
	{
		public int? minRank;

		public LootTableInfo lootTable;
	}

	[Serializable]
	public class GuildRulesModel
	{
		public CostOptionInfo createGuildCost;

		public int minPlayerLevel;

		public int maxMemberCount;

		public int maxAdminCount;

		public NameRulesModel nameRules;

		public int maxMottoLength;

		public List<GuildLeaderboardRewardTier> guildsLeaderboardRewards;
	}
}
