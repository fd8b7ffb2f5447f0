/*
 * Base particle that fires an Animator trigger and waits until the animation reports that it is
 * done. Emit sets the emit trigger, arms Reset as a one-shot callback, and yields at each end of
 * frame while isEmitting is true. OnCompleteEvent runs that callback once, which fires the reset
 * trigger and ends the wait.
 */
namespace jalvabex.prirovex.monocle.popcorn {
	using System;
	using UnityEngine;
	using System.Collections;

	[RequireComponent(typeof(Animator))]
	public class PopcornParticle : MonoBehaviour {
		[HideInInspector]
		public PopcornEmitter parentContext; 

		protected Animator popcornAnimator;

		[SerializeField]
		protected string emitParameter = "Play";
		[SerializeField]
		protected string resetParameter = "Reset";
		//- - - - - - - - - - - - - - - - - //
		//
		// IMPLETMENTATION / ABSTRACTION
		//
		//- - - - - - - - - - - - - - - - - //
		protected virtual void Awake() {
			popcornAnimator = GetComponent<Animator>();
		}

		//- - - - - - - - - - - - - - - - - //
		//
		//BACKEND
		//
		//- - - - - - - - - - - - - - - - - //
		protected Action callback;
		protected bool isEmitting = false;

		public IEnumerator Emit() {
			WaitForEndOfFrame waitForOnComplete = new WaitForEndOfFrame();

			isEmitting = true;
			popcornAnimator.SetTrigger(emitParameter);
			callback = this.Reset;

			// The wait ends only after OnCompleteEvent runs the callback; until then the particle
			// stays out of its emitter's pool.
			while(isEmitting) {
				yield return waitForOnComplete;
			};
		}

		protected void Reset() {
			popcornAnimator.SetTrigger(resetParameter);
			isEmitting = false;
		}

		// Should be called by the Animation Particles
		public void OnCompleteEvent() {
			// The callback is cleared after one call, so further completion events do nothing
			// until the next Emit.
			if(callback != null) {
				callback();
				callback = null;
			}
		}
	}
}
