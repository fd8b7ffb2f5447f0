/*
 * Serializable container for a version string, all card definitions and skill growth curves.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class CardDefinitionModel
	{
		public string version;
		public List<CardDefinitionInfo> cardDefinitions = new List<CardDefinitionInfo> ();

		
		public List<CardDefinitionSkillGrowthCurve> skillGrowthCurves = new List<CardDefinitionSkillGrowthCurve> ();


		
		public CardDefinitionModel ()
		{
			this.cardDefinitions = new List<CardDefinitionInfo> ();
		}

		/// <summary>
		/// Linear search that returns the first definition whose ID matches exactly, or null when
		/// none does.
		/// </summary>
		public CardDefinitionInfo GetCardDefinitionInfo (string cardID)
		{
			foreach (CardDefinitionInfo cardInfo in cardDefinitions)
			{
				if (cardInfo.cardDefinitionID.Equals(cardID))
				{
					return cardInfo;
				}
			}
			return null;
		}
	}
}
