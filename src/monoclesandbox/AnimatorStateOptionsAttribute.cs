/*
 * Inspector attribute whose constructor takes an optional target transform name, left null when
 * omitted.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	public class AnimatorStateOptionsAttribute : PropertyAttribute
	{
		public string targetTransformName;
		
		public AnimatorStateOptionsAttribute(string targetTransformName = null)
		{
			this.targetTransformName = targetTransformName;
		}
	}
}
