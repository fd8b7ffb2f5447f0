using System;
using System.Collections.Generic;
using System.Linq;
using jalvabex.prirovex.monocle.server.Misc;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// One item of a store. A store variant overrides an item field by field with every field
	/// the variant entry sets (StoreDefinitionService copies the non-null public fields), so
	/// fields are left null when the catalog does not give them.
	/// </summary>
	[Serializable]
	public class StoreDefinitionInfo
	{
		public string productID;
		public string itemName;
		public string itemDescription;
		public string itemPromoText;
		public string itemUpSellDescription;
		public string itemImageAsset;
		public string itemImageBundle;
		public bool? itemEnabled;
		public bool? itemVisible;
		public string itemVisibleEventId;           // shown while this event is in preview or running
		public bool? isAlreadyPurchased;            // shipment items
		public int? minPlayerLevel;
		public int? maxPlayerLevel;
		public int? maxLifetimePurchaseCount;
		public int? requiredPvpTierNumber;          // shipment items locked below this PvP tier
		public LootTableInfo lootTable;
		public List<CostOptionInfo> costOptions;
		public List<int> costDailyMultiplierPerPurchase;
		public FreeTicket freeTicket;
		public List<NativeStoreDefinitionInfo> nativeStoreProducts;
		public StoreRewardedVideoInfo rewardedVideo;

		/// <summary>
		/// The price of the next purchase after numPurchasedToday purchases today: each cost
		/// option scaled by the multiplier for that purchase (the last multiplier applies beyond
		/// the list). With no multipliers the base options are returned; never null.
		/// </summary>
		public List<CostOptionInfo> GetCostOptions(int numPurchasedToday)
		{
			if (costOptions == null)
			{
				return new List<CostOptionInfo>();
			}
			return ScaleCostOptions(costOptions, costDailyMultiplierPerPurchase, numPurchasedToday);
		}

		/// <summary>
		/// Each cost scaled by the multiplier for the purchase after numPurchasedToday purchases
		/// today (the last multiplier applies beyond the list). With no multipliers the costs
		/// themselves are returned.
		/// </summary>
		internal static List<CostOptionInfo> ScaleCostOptions(List<CostOptionInfo> costs, List<int> multipliers, int numPurchasedToday)
		{
			if (multipliers == null || multipliers.Count == 0)
			{
				return costs;
			}

			int index = Math.Min(Math.Max(numPurchasedToday, 0), multipliers.Count - 1);
			int multiplier = multipliers[index];

			List<CostOptionInfo> result = new List<CostOptionInfo>();
			foreach (CostOptionInfo cost in costs)
			{
				CostOptionInfo scaled = new CostOptionInfo();
				scaled.currency = cost.currency;
				scaled.quantity = cost.quantity * multiplier;
				result.Add(scaled);
			}
			return result;
		}

		/// <summary>
		/// The price of buying the item again right after a purchase: the current cost options
		/// without the free-ticket ones, which were just used up.
		/// </summary>
		public List<CostOptionInfo> GetBuyAgainCostOptions(int numPurchasedToday)
		{
			return GetCostOptions(numPurchasedToday)
				.Where(c => c.currency != null && !c.currency.StartsWith("FREE_TICKET"))
				.ToList();
		}

		public bool CanBeBoughtForGold()
		{
			return costOptions != null && costOptions.Any(c => MonocleGameConstants.GOLD.Equals(c.currency));
		}

		/// <summary>
		/// True when the loot holds anything other than gems (so the pack deserves a details
		/// screen before buying).
		/// </summary>
		public bool HasLootOtherThanGems()
		{
			if (lootTable == null || lootTable.entries == null)
			{
				return false;
			}
			return lootTable.entries.Any(group => group != null && group.Any(e =>
				e.itemName != MonocleGameConstants.GEMS &&
				e.itemName != MonocleGameConstants.GEMS_PAID &&
				e.itemName != MonocleGameConstants.GEMS_EARNED));
		}

		public int? GetPvPTierForItem()
		{
			return requiredPvpTierNumber;
		}

		public void SetPvPTierForItem(int? tier)
		{
			requiredPvpTierNumber = tier;
		}
	}
}
