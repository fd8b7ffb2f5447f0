/*
 * Serializable rules data for cards: status icons, a recoverable-damage value, special skill,
 * evolution and training rules, and card icon names.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;


namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class CardRulesModel
	{
		//MonocleGameConstants.json
		public List<SkillStatusIconInfo> statusIcons = new List<SkillStatusIconInfo>();

		//MonocleGameConstants.json
		public double pctOfDamageRecoverable;

		public SpecialSkillRulesInfo specialSkillRules;
		public EvoRulesInfo evoRules;
		public TrainingRulesInfo trainingRules;
		
		public string cardIconMaskName;
		public string cardShardIconName;
		public string cardShardIconMaskName;
		
		/// <summary>
		/// Limits, reset hour, reset cost options and rewards for borrowing a card from a
		/// guildmate.
		/// </summary>
		public int borrowCardGuildmateLimitPerPlayerPerDay;
		public int borrowCardGuildmateLimitPerPlayerPerDayResetHour;
		public List<CostOptionInfo> borrowCardGuildmateLimitPerPlayerPerDayResetCost = new List<CostOptionInfo>();
		public string borrowCardRewardCurrency;
		/// <summary>
		/// Reward multipliers keyed by borrow type string.
		/// </summary>
		public Dictionary<string, double> borrowCardRewardMultiplierByBorrowType = new Dictionary<string, double>();

		public List<SkillRulesInfo> skillRules = new List<SkillRulesInfo>();


		public CardRulesModel()
		{
		}
	}
}
