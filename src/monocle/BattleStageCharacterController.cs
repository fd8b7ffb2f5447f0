/*
 * Holds Inspector-assigned references to one battle character's animators, status anchor, collider
 * and event wrapper, while container is hidden from the Inspector.
 */
using UnityEngine;
using jalvabex.prirovex.monoclesandbox;

namespace jalvabex.prirovex.monocle
{
	public class BattleStageCharacterController : MonoBehaviour 
	{
		[HideInInspector]
		public BattleStageCharacterOrg container;

		public Animator characterAnimator;
		public Animator effectAnimator;
		public Transform characterStatusAnchor;
		public Collider characterCollider;
        public BattleCharacterEventWrapper eventWrapper;
	}
}
