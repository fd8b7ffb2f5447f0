using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// One skill of a card definition, as read from the card catalogue. skillType holds the name
	/// of a Skill.SkillTypes member; the lists left null mean "not set" to the skill wrappers.
	/// </summary>
	[Serializable]
	public class SkillDefinitionInfo
	{
		public string skillId = String.Empty;
		public string skillName = String.Empty;
		public string skillType = String.Empty;
		public string skillIconName = String.Empty;
		public string cooldownLevelUpCurve;

		public List<SkillActionDefinitionInfo> skillActions = new List<SkillActionDefinitionInfo>();

		// Environment skills
		public List<string> environmentTags = new List<string>();

		// Special skills
		public List<SpecialSkill.SpecialSkillRulesTypes> specialSkillPreferenceRulesList;
		public List<SpecialSkill.SpecialSkillRulesTypes> specialSkillProhibitionsRulesList;

		// Unique skills
		public List<string> skillTriggerRequiredTags;
		public List<UniqueSkill.UniqueTriggerData> uniqueTriggerData;

		public string GetLocKeyForSkillName()
		{
			return "kLang_Skill." + this.skillId;
		}
	}
}
