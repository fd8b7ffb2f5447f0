/*
 * Holds serializable rules for a limited-use ticket (concurrent and daily caps, regeneration
 * interval, reset hour, store product) and prices a reset or a hurried regeneration through
 * GetResetCost and GetHurryRegenCost. Both cost methods share one scheme. With no multiplier list
 * they return the base cost list unscaled. Otherwise they return a fresh list whose quantities are
 * scaled by the multiplier chosen for the caller's count of purchases today. The file also carries
 * the plain data types FtueRule, FtueScreenRule and FtueScreenSequenceItem, which nest as rule,
 * screens, then ordered sequence items.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class FreeTicket
	{
        public int maxConcurrent { get; set; }

        public int maxDaily { get; set; }

        public int? regenIntervalSeconds { get; set; }

        public string resetHour { get; set; }


        public List<CostOptionInfo> hurryRegenCost { get; set; }

        public List<int> hurryCostDailyMultiplierPerPurchase { get; set; }


        public List<CostOptionInfo> resetCost { get; set; }

        public List<int> resetCostDailyMultiplierPerPurchase { get; set; }


        public string rechargeStoreProductID { get; set; }

		/// <summary>
		/// Both base cost lists start as empty instances. The two multiplier lists stay null until
		/// set, which selects the unscaled path in the cost methods.
		/// </summary>
		public FreeTicket()
        {
            this.hurryRegenCost = new List<CostOptionInfo>();
            this.resetCost = new List<CostOptionInfo>();
        }

        /// <summary>
        /// With no multiplier list, the read-only wrapper views resetCost itself, so later edits to
        /// resetCost show through it. The scaled path builds new CostOptionInfo objects and leaves
        /// resetCost untouched.
        /// </summary>
        public ReadOnlyCollection<CostOptionInfo> GetResetCost( int numTimesUsedToday )
        {
            if ( null == this.resetCostDailyMultiplierPerPurchase || this.resetCostDailyMultiplierPerPurchase.Count <= 0 )
            {
                if ( null != resetCost )
                    return this.resetCost.AsReadOnly();
                else
                    return null;
            }
            else
            {
                int multiplier = 1;

                // Turns the count of earlier purchases into the ordinal of this purchase. With
                // multipliers [1, 2, 4]: 0 used gives index 0 and multiplier 1; 1 used gives index
                // 1 and multiplier 2; 2 or more used fail the test and take the last entry, 4.
                ++numTimesUsedToday;
                if ( numTimesUsedToday < this.resetCostDailyMultiplierPerPurchase.Count )
                {
                    multiplier = this.resetCostDailyMultiplierPerPurchase[numTimesUsedToday - 1];
                }
                else
                {
                    multiplier = this.resetCostDailyMultiplierPerPurchase[this.resetCostDailyMultiplierPerPurchase.Count - 1];
                }

                var retval = new List<CostOptionInfo>();
                foreach ( var cost in this.resetCost )
                {
                    var cost2 = new CostOptionInfo();
                    cost2.currency = cost.currency;
                    // Each currency is kept and only its quantity is scaled, so a quantity of 50
                    // at multiplier 2 becomes 100.
                    cost2.quantity = cost.quantity * multiplier;
                    retval.Add( cost2 );
                }
                return retval.AsReadOnly();
            }
        }

        /// <summary>
        /// Uses the same selection and scaling as GetResetCost, applied to hurryRegenCost and
        /// hurryCostDailyMultiplierPerPurchase.
        /// </summary>
        public ReadOnlyCollection<CostOptionInfo> GetHurryRegenCost( int numTimesUsedToday )
        {
            if ( null == this.hurryCostDailyMultiplierPerPurchase || this.hurryCostDailyMultiplierPerPurchase.Count <= 0 )
            {
                return this.hurryRegenCost.AsReadOnly();
            }
            else
            {
                int multiplier = 1;

                ++numTimesUsedToday;
                if ( numTimesUsedToday < this.hurryCostDailyMultiplierPerPurchase.Count )
                {
                    multiplier = this.hurryCostDailyMultiplierPerPurchase[numTimesUsedToday - 1];
                }
                else
                {
                    multiplier = this.hurryCostDailyMultiplierPerPurchase[this.hurryCostDailyMultiplierPerPurchase.Count - 1];
                }

                var retval = new List<CostOptionInfo>();
                foreach ( var cost in this.hurryRegenCost )
                {
                    var cost2 = new CostOptionInfo();
                    cost2.currency = cost.currency;
                    cost2.quantity = cost.quantity * multiplier;
                    retval.Add( cost2 );
                }
                return retval.AsReadOnly();
            }
        }
    }

    [Serializable]
    public class FtueScreenSequenceItem
    {
        public string title;
        public string text;
        public string image;
    }

    [Serializable]
    public class FtueScreenRule
    {
        public string screenName;
        public FtueScreenSequenceItem[] sequence;
    }

    [Serializable]
    public class FtueRule
    {
        public FtueScreenRule[] ftueScreens;
    }
}
