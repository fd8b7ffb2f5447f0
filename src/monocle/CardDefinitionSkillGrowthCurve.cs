/*
 * Serializable named curve with a type string and one value per skill level.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class CardDefinitionSkillGrowthCurve
	{
		public string curveName;
		public string curveType;

		public List<double> curveValueAtSkillLevel = new List<double> ();
	}
}
