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

		/// <summary>
		/// Names a shared loot table that stands in place of this entry.
		/// </summary>
		public string namedTableReference {
			get;
			set;
		}

		public bool IsNamedReference() {
			return !string.IsNullOrEmpty(namedTableReference);
		}
	}
}
