/*
 * Drives an Animator's "Enabled" bool. Awake fails fast when the controller lacks that parameter.
 * Enable changes the bool only when the object is active and the value differs.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

using jalvabex.prirovex.monocle.combat;
using Vectrosity;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle {
	[RequireComponent(typeof(Animator))]
	public class LoadingGraphicOrg : MonoBehaviour {
		private int enableParameter;
		private Animator animator;

		private void Awake()
		{
			animator = this.GetComponent<Animator>();
			// The name is hashed once, so later reads and writes skip string lookups.
			enableParameter = Animator.StringToHash("Enabled");

			foreach( AnimatorControllerParameter param in animator.parameters ) {
				if( param.nameHash == this.enableParameter ) {
					return;
				}
			}

			// Reached only when no parameter hash matched, so a controller without "Enabled" stops
			// here during Awake.
			throw new UnityException("Could not find \"Enabled\" parameter on animator.");
		}

		public void Enable(bool value)
		{
			// Enable returns without effect while the object is inactive or before Awake has set
			// the animator and hash.
			if( !this.gameObject.activeInHierarchy || animator == null || this.enableParameter == 0) {
				return;
			}

			// The bool is written only when it changes.
			if( value != animator.GetBool(this.enableParameter) ) {
				animator.SetBool(this.enableParameter, value);
			}
		}
	}
}
