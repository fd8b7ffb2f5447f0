using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Misc;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// One store (or shipment store, or variant pack) of the store catalog and its items.
	/// Nullable fields are absent in the catalog when not set.
	/// </summary>
	[Serializable]
	public class StoreDefinitionListInfo
	{
		public string id;
		public string listName;                     // localization key of the store's name
		public string variantID;                    // variant packs only
		public bool? storeEnabled;
		public bool? storeVisible;
		public bool? ignoreSortRules;               // keep the catalog's item order
		public string additionalCurrencyToShow;     // extra currency shown in the store HUD
		public DateTime? nextResetTimestamp;        // shipment stores: when their items change
		public long? storeVersion;                  // shipment stores: version sent with a refresh
		public List<CostOptionInfo> refreshCost = new List<CostOptionInfo>();
		public List<int> refreshCostDailyMultiplierPerPurchase;
		public List<StoreVariantInfo> variants = new List<StoreVariantInfo>();
		public List<StoreDefinitionInfo> itemsList = new List<StoreDefinitionInfo>();

		public bool IgnoreSortRules()
		{
			return ignoreSortRules.HasValue && ignoreSortRules.Value;
		}

		public long GetStoreVersion()
		{
			return storeVersion.GetValueOrDefault();
		}

		public void SetStoreVersion(long version)
		{
			storeVersion = version;
		}

		/// <summary>
		/// The refresh cost for the refresh after numPurchasedToday refreshes today: each option
		/// scaled by the multiplier for that purchase (the last multiplier applies beyond the
		/// list). With no multipliers the base cost is returned.
		/// </summary>
		public List<CostOptionInfo> GetResfreshCostOptions(int numPurchasedToday)
		{
			return StoreDefinitionInfo.ScaleCostOptions(refreshCost, refreshCostDailyMultiplierPerPurchase, numPurchasedToday);
		}
	}
}
