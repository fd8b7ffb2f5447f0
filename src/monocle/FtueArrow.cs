/*
 * Bounces the object each frame along a diagonal: t grows 10 per second, x = 10(1 - sin t) and y =
 * 10 sin t, so x + y is always 10.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class FtueArrow : MonoBehaviour
	{
		private float bounceTimer;

		private void Update()
		{
			const float Sinewave = 10.0f;
			const float Scale = 10.0f;
			
			bounceTimer += Time.deltaTime * Sinewave;
			Vector3 pos = Vector3.zero;
			pos.x = (1.0f - Mathf.Sin( bounceTimer )) * Scale;
			pos.y = Mathf.Sin( bounceTimer ) * Scale;
			
			transform.localPosition = pos;
		}
	}
}
