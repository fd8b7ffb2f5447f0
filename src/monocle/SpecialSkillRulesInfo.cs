using System;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Thresholds used by special skill conditions: health percentages and party sizes.
	/// </summary>
	[Serializable]
	public class SpecialSkillRulesInfo
	{
		public double lowHealthMaxPct;
		public double highHealthMinPct;
		public int minPartySize;
		public int smallPartyMaxSize;
		public int largePartyMinSize;
	}
}
