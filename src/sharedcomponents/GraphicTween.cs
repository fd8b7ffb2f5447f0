/*
 * Sets a graphic's look for a given moment: Evaluate takes the elapsed time, applies the alpha
 * curve to the graphic's colour and applies the scale curve to x and y, keeping z at 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Tweens a graphic's alpha and scale along curves over duration seconds.
	/// </summary>
	public abstract class GraphicTween<T> : MonoBehaviour, ICurveTweenable<T> where T : Graphic
	{
		public float duration = 1.0f;
		public AnimationCurve alphaCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
		public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

		public void Evaluate(T target, float time)
		{
			// Example: time 1 with duration 2 gives t = 0.5. Times past the duration clamp to 1,
			// and a zero or negative duration jumps straight to 1.
			float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1.0f;
			Color color = target.color;
			color.a = alphaCurve.Evaluate(t);
			target.color = color;
			float scale = scaleCurve.Evaluate(t);
			target.transform.localScale = new Vector3(scale, scale, 1.0f);
		}
	}
}
