/*
 * Serializable evolution rules: maximum evo level, gold unlock cost, and per-level gold and shard
 * cost lists.
 */
using System;
using System.Collections.Generic;


namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class EvoRulesInfo
	{
		public int maxEvoLevel = -1;
		public int goldCostToUnlock = 1;
		public List<int> shardCostsToUnlockPerFirstEvoLevel = new List<int>();
		public List<int> goldCostsPerEvoLevel = new List<int>();
		public List<int> shardCostsPerEvoLevel = new List<int>();
	}
}
