using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The set rules (SET_RULES): every set, and the names of the sets PvP battles may use.
	/// </summary>
	[Serializable]
	public class SetRulesModel
	{
		public string version;
		public List<SetDefinition> setDefinitions = new List<SetDefinition>();
		public List<string> pvpSets = new List<string>();
	}
}
