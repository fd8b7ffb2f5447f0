using System;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The icon shown for a status effect (an effect name, followed by the buff stat for buffs).
	/// </summary>
	[Serializable]
	public class SkillStatusIconInfo
	{
		public string statusEffect;
		public string iconName;
	}
}
