using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Outer list holds groups; each inner list holds weighted entries.
	/// </summary>
	public class LootTableInfo {
		public string name {
			get;
			set;
		}
		public List<List<LootTableEntryInfo>> entries {
			get;
			set;
		}

		private List<LootTableEntryInfo> dereferencedEntries;

		public LootTableInfo() {
		}

		/// <summary>
		/// Copies the groups and their entries, so edits on the copy leave the source alone.
		/// </summary>
		public LootTableInfo(LootTableInfo source) {
			name = source.name;
			if (source.entries != null) {
				entries = new List<List<LootTableEntryInfo>>();
				foreach (List<LootTableEntryInfo> group in source.entries) {
					entries.Add(group.ConvertAll(e => new LootTableEntryInfo() { itemName = e.itemName, itemQuantity = e.itemQuantity, weight = e.weight, namedTableReference = e.namedTableReference }));
				}
			}
		}

		/// <summary>
		/// Every entry of every group in order, or the cached list once named references are expanded.
		/// </summary>
		public List<LootTableEntryInfo> FlatEntries() {
			if (dereferencedEntries != null) {
				return dereferencedEntries;
			}
			List<LootTableEntryInfo> flat = new List<LootTableEntryInfo>();
			if (entries != null) {
				foreach (List<LootTableEntryInfo> group in entries) {
					flat.AddRange(group);
				}
			}
			return flat;
		}

		public bool FlatEntriesHasReferencedTable() {
			return dereferencedEntries == null && entries != null && entries.Exists(group => group.Exists(e => e.IsNamedReference()));
		}

		public void CacheDereferencedEntries(List<LootTableEntryInfo> entriesIn) {
			dereferencedEntries = entriesIn;
		}
	}
}
