/*
 * Leader skill kind: reports SkillTypes.Leader and is not manual, so IsManualType returns false.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class LeaderSkill : Skill
	{
		public LeaderSkill()
		{
		}

		public override SkillTypes	GetSkillType()
		{
			return SkillTypes.Leader;
		}

		public override bool		IsManualType()
		{
			return false;
		}
	}
}
