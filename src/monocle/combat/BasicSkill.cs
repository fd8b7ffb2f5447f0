/*
 * Basic skill kind: reports SkillTypes.Basic and counts as a manual skill, unlike leader and
 * environment skills.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class BasicSkill : Skill
	{
		public BasicSkill()
		{
		}

		public override SkillTypes	GetSkillType()
		{
			return SkillTypes.Basic;
		}

		public override bool		IsManualType()
		{
			return true;
		}
	}
}
