using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.combat
{
	/// <summary>
	/// One action of a skill definition, as read from the card catalogue. skillActionName picks
	/// the SkillAction kind; the enum-valued fields hold member names, parsed by the actions.
	/// Curve fields name a skill growth curve of the card definitions.
	/// </summary>
	[Serializable]
	public class SkillActionDefinitionInfo
	{
		public string skillActionName;
		public string skillActionAnimation;
		public string targets;
		public bool chainFromPrevSkillAction;
		public bool trackSuccessesForAccumulator;

		public string accumulatorType;
		public List<string> accumulatorTags;
		public List<string> accumulatorFlags;
		public List<string> targetRequiredTags;

		public string healPctLevelUpCurve;
		public string procPctLevelUpCurve;
		public string durationLevelUpCurve;
		public string derivedStatPctLevelUpCurve;
		public string addAmountLevelUpCurve;
		public string addPctLevelUpCurve;
		public string removeAmountLevelUpCurve;
		public string removePctLevelUpCurve;
		public string accumulatorAddAmountLevelUpCurve;
		public string accumulatorAddPctLevelUpCurve;
		public string modifyCooldownLevelUpCurve;

		// Action-specific values (names of the actions' own enums)
		public string derivedStatType;
		public string referenceHP;
		public string statToBuff;
		public string flagToApply;
		public string flagToRemove;
		public string buffsToRemove;
		public string debuffsToRemove;
	}
}
