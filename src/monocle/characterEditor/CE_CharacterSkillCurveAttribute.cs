/*
 * Property attribute holding a skill curve type name and a usage kind, read from fields it marks.
 */
using UnityEngine;
using jalvabex.prirovex.monocle.combat;

namespace jalvabex.prirovex.monocle.characterEditor
{
	public class CE_CharacterSkillCurveAttribute : PropertyAttribute
	{
		public string skillCurveType;
		public SkillAction.SkillCurveUsedTypes skillCurveUsedType;
		public CE_CharacterSkillCurveAttribute (string curveType, SkillAction.SkillCurveUsedTypes usedType)
		{
			skillCurveType = curveType;
			skillCurveUsedType = usedType;
		}
	}
}
