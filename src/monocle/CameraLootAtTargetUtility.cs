/*
 * Empty component that Unity also runs in edit mode; it has no members.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	[ExecuteInEditMode]
	public class CameraLootAtTargetUtility : MonoBehaviour
	{
	}
}
