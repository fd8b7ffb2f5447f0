using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Card training rules. xpPerCardLevel[i] is the xp needed for level i+1; its count is the
	/// maximum card level.
	/// </summary>
	[Serializable]
	public class TrainingRulesInfo
	{
		public double goldCostPerXPTrained;
		public List<int> xpPerCardLevel = new List<int>();
		public List<int> xpPerTrainingItem = new List<int>();
		public List<string> trainingItemIcons = new List<string>();
		public List<string> skillItemIcons = new List<string>();
	}
}
