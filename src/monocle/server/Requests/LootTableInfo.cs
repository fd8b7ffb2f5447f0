using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Outer list holds groups; each inner list holds weighted entries.
	/// </summary>
	public class LootTableInfo {
		public List<List<LootTableEntryInfo>> entries {
			get;
			set;
		}
	}
}
