/*
 * Runs the listed sequences one after another, waiting for each one's Begin and then its End to
 * finish before starting the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle {
	public class PlaybackSequencer : MonoBehaviour {
		[HideInInspector]
		public List<PlaybackSequence> gameSequences = new List<PlaybackSequence>();

		public virtual IEnumerator Execute () {	
			foreach (PlaybackSequence sequence in gameSequences) {
				yield return StartCoroutine(ProcessSequence(sequence));
			}
		}

		public virtual IEnumerator ProcessSequence (IPlaybackSequence sequence) {
			yield return StartCoroutine(sequence.Begin());
			yield return StartCoroutine(sequence.End());
		}

		/// <summary>
		/// Starts the whole run as a coroutine without waiting for it.
		/// </summary>
		public void DebugButton () {	
			StartCoroutine(Execute());
		}
	}
}
