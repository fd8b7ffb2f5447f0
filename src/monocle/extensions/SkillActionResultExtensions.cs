/*
 * HasFlag is true only when every bit of value is also set in variable; a zero value always yields
 * true.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle.extensions
{
	public static class SkillActionResultExtensions
	{
		public static bool HasFlag(this jalvabex.prirovex.monocle.combat.SkillActionResult.DamageResultFlag variable, 
			jalvabex.prirovex.monocle.combat.SkillActionResult.DamageResultFlag value)
		{
			return (variable & value) == value;
		}
	}
}
