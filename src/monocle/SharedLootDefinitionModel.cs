using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The shared loot catalog (SHARED_LOOT_CATALOG): named loot tables other tables refer to.
	/// </summary>
	[Serializable]
	public class SharedLootDefinitionModel
	{
		public string version;
		public List<LootTableInfo> tables = new List<LootTableInfo>();
	}
}
