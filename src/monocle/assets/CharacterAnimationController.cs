using System;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// Holds a character's animators and animation play groups. Animations queued during a frame
	/// are played together at the end of it, through playQueuedAnimationsDelegate.
	/// </summary>
	public class CharacterAnimationController : MonoBehaviour {
		public Animator characterAnimator;
		public Animator effectAnimator;
		public List<AnimationPlayGroup> animationPlayGroups = new List<AnimationPlayGroup>();

		public event Action playQueuedAnimationsDelegate;

		/// <summary>
		/// The play group of the animator state with this name hash, or null.
		/// </summary>
		public AnimationPlayGroup GetAnimationPlayGroup(int nameHash) {
			return animationPlayGroups.Find(group => group != null && group.nameHash == nameHash);
		}

		void LateUpdate() {
			if (playQueuedAnimationsDelegate != null) {
				playQueuedAnimationsDelegate();
			}
		}
	}
}
