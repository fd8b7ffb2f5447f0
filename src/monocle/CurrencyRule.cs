/*
 * Serializable rule for a named currency: starting cap, cap growth per level and regeneration
 * interval in seconds.
 */
using System;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class CurrencyRule
    {
        public string currencyName;
        public int initialMaxValue;
        public int increaseMaxPerLevel;
        public int regenIntervalSeconds;
    }
}
