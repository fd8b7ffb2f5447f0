/*
 * Serializable equipment rule data. Progression definitions hold nested lists of set ids and flat
 * stat boosts, and equipment definitions give an icon, a required level, boosts and recipe costs.
 * The rules model collects both, along with a default progression id, a version and icon names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class EquipmentProgressionDefinition
	{
		public string id;
		public List<List<string>> setsPerLevel;
		public List<List<StatBoostDefinition>> equipmentLevelUpgradeBoosts;
	}

	[Serializable]
	public class StatBoostDefinition
	{
		public string stat;
		public double boost;  // flat boost
	}

	[Serializable]
	public class RecipeCostInfo
	{
		public string equipmentId = string.Empty;
		public int quantity;
	}

    [Serializable]
	public class EquipmentDefinition
	{
		public string id;
		public string iconName;
		public int requiredLevel;
		public List<StatBoostDefinition> boosts;
		/// <summary>
		/// A newly constructed definition starts with an empty cost list rather than null.
		/// </summary>
		public List<RecipeCostInfo> recipeCosts = new List<RecipeCostInfo>();
    }

	[Serializable]
	public class EquipmentRulesModel
	{
		public string version;
		public string equipmentdisabledIcon;
		public List<EquipmentProgressionDefinition> progressionDefs;
		public string defaultProgressionDefID;
		public List<EquipmentDefinition> equipmentDefs;
		public List<string> equipmentLevelIcons = new List<string>();
    }
}
