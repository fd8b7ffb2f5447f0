namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// One possible loot result; weight is its relative share within its group.
	/// </summary>
	public class LootTableEntryInfo {
		public string itemName {
			get;
			set;
		}
		public int itemQuantity {
			get;
			set;
		}

		public int weight {
			get;
			set;
		}
	}
}
