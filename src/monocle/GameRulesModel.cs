/*
 * Holds serializable game-wide settings, such as feature toggles, links, leaderboard and store ids
 * and combat timing, plus per-campaign reward scales. Each multiplier method reads one factor from
 * the Scale entries whose campaign matches the given id, and falls back to 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
	public class GameRulesModel
	{
		public string version="__defaultversion__";

		public List<Scale> scales=new List<Scale>();

        public bool chatIsEnabled;

        public bool pvpIsEnabled;

        public string urlForEulaIos;

        public string urlForEulaAndroid;

        public string urlForPrivacyPolicy;

        public string urlForTruste;

        public string urlForJalvabex;

        public String urlForNews;

        public String urlForForum;

        public string gcPvpLeaderboardID;

        public string gpgsPvpLeaderboardID;

        public string goldStoreItemProductID;

        public string energyRefreshStoreProductID;

        public int maxCombatTurnsPerCombatant;

        public double combatAutoplayTimeScale;

        public double combatDefaultTimeScale;

        public double timeBeforeServerSyncPopupAfterBattle;

        public CreditsJsonGroup[] scrollingCredits;

		/// <summary>
		/// Returns 1 for a null or empty id or an empty scales list. Otherwise it keeps scales
		/// whose campaign equals the id (case-sensitive) and that have a non-null equipment value.
		/// None gives 1, one gives its value, and more than one makes Single throw
		/// InvalidOperationException. For example, scales {c1, gold 1.5} and {c1, equipment 2} give
		/// 2 here.
		/// </summary>
		public double EquipmentMultiplier(string campaignID)
		{
			if (string.IsNullOrEmpty(campaignID) || scales.Count < 1) {
				return 1;
			}
			return(scales
				.Where(s=>campaignID.Equals(s.campaign))
				.Select(s=>s.equipment)
				.Where(e=>e.HasValue)
				.DefaultIfEmpty(1)
				.Single().Value
			);
		}
		/// <summary>
		/// Follows the same rules as EquipmentMultiplier but reads the gold factor, so the example
		/// scales give 1.5.
		/// </summary>
		public double GoldMultiplier(string campaignID)
		{
			if (string.IsNullOrEmpty(campaignID) || scales.Count < 1) {
				return 1;
			}
			return(scales
				.Where(s=>campaignID.Equals(s.campaign))
				.Select(s=>s.gold)
				.Where(e=>e.HasValue)
				.DefaultIfEmpty(1)
				.Single().Value
			);
		}
		/// <summary>
		/// Follows the same rules as EquipmentMultiplier but reads the shard factor.
		/// </summary>
		public double ShardMultiplier(string campaignID)
		{
			if (string.IsNullOrEmpty(campaignID) || scales.Count < 1) {
				return 1;
			}
			return(scales
				.Where(s=>campaignID.Equals(s.campaign))
				.Select(s=>s.shard)
				.Where(e=>e.HasValue)
				.DefaultIfEmpty(1)
				.Single().Value
			);
		}
		/// <summary>
		/// Follows the same rules as EquipmentMultiplier but reads the training factor.
		/// </summary>
		public double TrainingMultiplier(string campaignID)
		{
			if (string.IsNullOrEmpty(campaignID) || scales.Count < 1) {
				return 1;
			}
			return(scales
				.Where(s=>campaignID.Equals(s.campaign))
				.Select(s=>s.training)
				.Where(e=>e.HasValue)
				.DefaultIfEmpty(1)
				.Single().Value
			);
		}
		/// <summary>
		/// Follows the same rules as EquipmentMultiplier but reads the xp factor.
		/// </summary>
		public double XpMultiplier(string campaignID)
		{
			if (string.IsNullOrEmpty(campaignID) || scales.Count < 1) {
				return 1;
			}
			return(scales
				.Where(s=>campaignID.Equals(s.campaign))
				.Select(s=>s.xp)
				.Where(e=>e.HasValue)
				.DefaultIfEmpty(1)
				.Single().Value
			);
		}

        /// <summary>
        /// Holds one campaign's factors. A null factor is skipped, so another matching scale can
        /// supply it, or the multiplier falls back to 1.
        /// </summary>
        [Serializable]
		public class Scale
		{
			public string campaign;

			public double? equipment;

			public double? gold;

			public double? shard;

			public double? training;

			public double? xp;

		}
	}
}
