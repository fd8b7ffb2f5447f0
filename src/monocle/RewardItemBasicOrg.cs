/*
 * Switches the animator's "Enabled" bool: OnEnabled clears it and Animate sets it, and both do
 * nothing without an animator.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class RewardItemBasicOrg : RewardItemOrg
	{
		[SerializeField] private Animator animator;

		public void OnEnabled()
		{
			if (animator != null)
				animator.SetBool("Enabled", false);
		}

		public void Animate()
		{
			if (animator != null)
				animator.SetBool("Enabled", true);
		}
	}
}
