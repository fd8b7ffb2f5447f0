/*
 * Base playback step that logs its name when it starts, plays and ends; Begin waits on Play, and
 * each phase yields one frame.
 */
using UnityEngine;
using System.Collections;


namespace jalvabex.prirovex.monocle {
	public class PlaybackSequence : MonoBehaviour, IPlaybackSequence {
		public string sequenceName = "GameSequence";

		public virtual IEnumerator Begin () {	
			Debug.Log("<color=green>Started:</color> " + sequenceName);
			yield return StartCoroutine(Play());
		}

		public virtual IEnumerator End () {
			Debug.Log("<color=lime>Ended:</color> " + sequenceName);
			yield return null;
		}

		IEnumerator Play () {
			Debug.Log("<color=yellow>Playing:</color> " + sequenceName);
			yield return null;
		}
	}
}
