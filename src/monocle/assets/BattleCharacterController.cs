using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.monoclesandbox;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// The root component of a built battle character: its animators, animation controller,
	/// animation event relay, sockets and props. It is also the asset handed back while the
	/// character is being built.
	/// </summary>
	public class BattleCharacterController : MonoBehaviour, ICharacterController, ICharacterAsset {
		[SerializeField] private Animator m_characterAnimator;
		[SerializeField] private Animator m_effectAnimator;
		[SerializeField] private CharacterSocketMap m_socketMap = new CharacterSocketMap();
		[SerializeField] private List<CharacterPropEntry> m_propMap = new List<CharacterPropEntry>();

		public CharacterAnimationController animationController;
		public BattleCharacterEventWrapper animationEventWrapper;

		private bool isBuilt;

		public Animator characterAnimator { get { return m_characterAnimator; } }
		public Animator effectAnimator { get { return m_effectAnimator; } }
		public CharacterSocketMap socketMap { get { return m_socketMap; } }
		public List<CharacterPropEntry> propMap { get { return m_propMap; } }

		/// <summary>
		/// Finishes until MarkBuilt is called.
		/// </summary>
		public IEnumerator waitUntilComplete {
			get {
				while (!isBuilt) {
					yield return null;
				}
			}
		}

		/// <summary>
		/// Wires the animation controller to the given play groups and marks the build finished.
		/// </summary>
		public void MarkBuilt(List<AnimationPlayGroup> animationPlayGroups) {
			if (animationController == null) {
				animationController = GetComponent<CharacterAnimationController>() ?? gameObject.AddComponent<CharacterAnimationController>();
			}
			animationController.characterAnimator = m_characterAnimator;
			animationController.effectAnimator = m_effectAnimator;
			if (animationPlayGroups != null) {
				animationController.animationPlayGroups = animationPlayGroups;
			}
			if (animationEventWrapper == null) {
				animationEventWrapper = GetComponentInChildren<BattleCharacterEventWrapper>() ?? gameObject.AddComponent<BattleCharacterEventWrapper>();
			}
			isBuilt = true;
		}
	}
}
