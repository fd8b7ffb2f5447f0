/*
 * Empty marker attribute; any effect comes from a drawer that recognizes it.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	public class AnimatorPlaybackOptionsAttribute : PropertyAttribute
	{
	}
}
