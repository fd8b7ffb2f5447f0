/*
 * An editor-created asset that holds display settings for each element (colors, icon name,
 * difficulty and orb flags), with a lookup that returns the entry for a given element.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents;

namespace jalvabex.prirovex.monocle
{
	[CreateAssetMenu(fileName="PVPElementRuleSettings.asset", menuName="PVPElement Rule Settings", order=2)]
	public class PVPElementAssetRules : ScriptableObject {
		[Reorderable]
		public PVPElementAssetRules.ElementRule[] elementRules;
		
		[System.Serializable]
		public class ElementRule
		{
			public ElementRuleType element;
			
			public Color color = Color.white;
			
			public Color particleColor = Color.white;
			
			public string iconName;
			
			public float difficultyLevel;
			
			public bool difficultyEnabled;
			
			public bool orbEnabled;
		}
		
		/// <summary>
		/// Scans the array in order and returns the first rule whose element matches. It returns
		/// null when no rule matches, so callers must handle that case. A duplicate entry for the
		/// same element is never reached.
		/// </summary>
		public ElementRule GetRule(ElementRuleType element)
		{
			foreach (ElementRule rule in elementRules) {
				if(rule.element == element) 
				{
					return rule;
				}
			}
			
			return null;
		}
	}
}
