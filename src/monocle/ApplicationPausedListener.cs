/*
 * Turns Unity's pause callback into two events, one for pausing and one for resuming, each
 * starting with an empty handler so raising it needs no null check.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class ApplicationPausedListener : MonoBehaviour
	{
		public delegate void OnApplicationWillPause();
		public event OnApplicationWillPause onApplicationWillPause = delegate {};

		public delegate void OnApplicationWillResume();
		public event OnApplicationWillResume onApplicationWillResume = delegate {};

		private void OnApplicationPause(bool paused)
		{
			if (paused)
			{
				onApplicationWillPause();
			}
			else
			{
				onApplicationWillResume();
			}
		}
	}
}
