/*
 * Inspector attribute that carries a target transform name for any drawer that reads it.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	public class AnimatorParameterHashAttribute : PropertyAttribute
	{
		public string targetTransformName;
	}
}
