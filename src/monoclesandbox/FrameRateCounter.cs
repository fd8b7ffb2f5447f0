/*
 * Shows the average frame rate each time accumulated time passes updateFrequency seconds, as
 * frames over elapsed time; 30 frames in 1.02 s shows 29.41.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monoclesandbox
{
	public class FrameRateCounter : MonoBehaviour
	{
		[SerializeField] private float updateFrequency = 1.0f;
		[SerializeField] private Text outputText = null;

		private float updateTime;
		private int updateCount;

		void Update() 
		{
			if (outputText == null) return;
			
			float deltaTime = Time.deltaTime;

			// Checked before adding this frame, so the current frame starts the next window.
			if(updateTime > updateFrequency)
			{
				outputText.text = string.Format("<b>FPS:</b> {0:F2}", 1f / (updateTime / updateCount));
				updateTime = 0f;
				updateCount = 0;
			}

			updateTime += deltaTime;
			updateCount += 1;
		}
	}
}
