using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The cost of one skill level-up.
	/// </summary>
	[Serializable]
	public class SkillUpgradeInfo
	{
		public List<CostOptionInfo> upgradeCost = new List<CostOptionInfo>();
	}
}
