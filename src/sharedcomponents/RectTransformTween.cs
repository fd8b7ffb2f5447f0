using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Moves and scales a rect transform along curves over duration seconds: the anchored
	/// position goes from startPosition to endPosition as positionCurve goes from 0 to 1.
	/// </summary>
	public class RectTransformTween : MonoBehaviour, ICurveTweenable<RectTransform>
	{
		public float duration = 1.0f;
		public Vector2 startPosition;
		public Vector2 endPosition;
		public AnimationCurve positionCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

		public void Evaluate(RectTransform target, float time)
		{
			float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1.0f;
			target.anchoredPosition = startPosition + (endPosition - startPosition) * positionCurve.Evaluate(t);
			float scale = scaleCurve.Evaluate(t);
			target.localScale = new Vector3(scale, scale, 1.0f);
		}
	}
}
