/*
 * Holds serializable player rules: per-level xp costs, starting inventory, Ftue screen rules,
 * currency rules, level-up rewards keyed by string, name rules, and level gates for autoplay and
 * squad select.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class PlayerRulesModel
	{
		public string version="__defaultversion__";

		public List<int> xpCostPerLevel= new List<int>();

        public LootTableInfo initialInventory;

        public FtueRule ftueRules;

		public List<CurrencyRule> currencyRules;

		public Dictionary<string, LootTableInfo> levelUpRewards;

		public NameRulesModel nameRules;

		public int playerLevelToUnlockAutoplay;

		public int playerLevelToUnlockSquadSelect;

		public int maxSquadSize;

		/// <summary>
		/// Leaves xpCostPerLevel and currencyRules as empty lists. levelUpRewards and the other
		/// reference fields stay null until assigned.
		/// </summary>
		public PlayerRulesModel() {
			xpCostPerLevel= new List<int>();
			currencyRules=new List<CurrencyRule>();
		}
	}
}
