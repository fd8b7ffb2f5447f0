using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Level rules of one skill type. Entry i of each list is for raising the skill from level
	/// i+1; the skill's maximum level is skillUpgrade.Count + 1.
	/// </summary>
	[Serializable]
	public class SkillRulesInfo
	{
		public string skillType;
		public List<int> charLevelRequired = new List<int>();
		public List<int> equipmentLevelRequired = new List<int>();
		public List<SkillUpgradeInfo> skillUpgrade = new List<SkillUpgradeInfo>();
	}
}
