/*
 * Keeps a fixed pool of particle instances under an anchor and plays text on them on request. Each
 * emitter's LocalAnchor is parented to one static PopcornAnchor shared by all emitters when
 * animating in world space, and to the emitter itself otherwise. FirePopcorn builds the anchors
 * and the pool on first need, positions and turns the anchor, then pops a particle. It then runs a
 * coroutine that sets the particle's text, waits for its animation to finish and pushes it back
 * onto the stack. In late update the anchor can turn to face away from the reference camera, which
 * defaults to the main camera.
 */
namespace jalvabex.prirovex.monocle.popcorn {
	using System;
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class PopcornEmitter : MonoBehaviour {
		public Camera referenceCamera;
		[SerializeField]
		public int popcornPoolSize = 1;
		[SerializeField]
		public PopcornParticle popcornParticle;
		[SerializeField]
		public bool billboardToBattleCamera = false;
		[Header("Emission Settings")]
		[SerializeField]
		public float particleLifetime = 1.0f;
		[SerializeField]
		public bool animateInWorldSpace = true;

		/// <summary>
		/// Static, so every emitter shares one world anchor. PurgeParticles destroys it once it has
		/// no children left.
		/// </summary>
		private static Transform worldAnchor;
		private Transform localAnchor;

		private PopcornParticle[] popcornReferences;
		private Stack<PopcornParticle> emitterPool;

		private void Start() {
			CreateWorldAnchor();
			CreateLocalAnchor();
			// The pool is built here only in play mode; FirePopcorn builds it on first use if it
			// is still missing.
			if(Application.isPlaying && popcornReferences == null) {
				CreatePool();
			}
			SetupCamera();
		}

		private void OnEnable() {
			SetupCamera();
		}

		private void OnDestroy() {
			referenceCamera = null;
		}

		private void LateUpdate() {
			if(billboardToBattleCamera && (referenceCamera != null)) {
				// The anchor is turned only when the emitter or the camera transform has changed.
				if (transform.hasChanged || referenceCamera.transform.hasChanged) {
					BillboardToTarget(localAnchor, referenceCamera.transform);
				}
			}
		}

		private void SetupCamera() {
			if(referenceCamera == null) {
				SetCamera(Camera.main);
			}
		}

		//- - - - - - - - - - - - - - - - - //
		//
		// PUBLIC API
		//
		//- - - - - - - - - - - - - - - - - //
		public void SetCamera(Camera inputCamera) {
			// A null camera is ignored and the current reference camera is kept.
			if(inputCamera != null) {
				referenceCamera = inputCamera;
			}
		}

		/// <summary>
		/// Destroys every pooled particle, then every childless LocalAnchor under the world anchor,
		/// and finally the world anchor itself if it is empty.
		/// </summary>
		public void PurgeParticles() {
			if(popcornReferences != null) {
				foreach(PopcornParticle particle in popcornReferences) {
					if(particle != null) {
						DestroyImmediate(particle.gameObject);
					}
				}
				popcornReferences = null;
			}

			if(worldAnchor != null) {
				Transform[] transforms = worldAnchor.GetComponentsInChildren<Transform>(true);
				foreach (Transform component in transforms) {
					// Anchors are matched by name, so an empty LocalAnchor belonging to any
					// emitter is removed, not only this one's.
					if(component.gameObject.name == "LocalAnchor" && component.childCount <= 0) {
						DestroyImmediate(component.gameObject);
					}
				}

				if(worldAnchor.transform.childCount <= 0) {
					DestroyImmediate(worldAnchor.gameObject);
				}
			}
		}

		//- - - - - - - - - - - - - - - - - //
		//
		//BACKEND
		//
		//- - - - - - - - - - - - - - - - - //

		private void BillboardToTarget(Transform anchor, Transform target) {
			// Looks at the anchor's position mirrored away from the target, so the anchor's
			// forward axis points away from the target rather than toward it.
			anchor.LookAt(anchor.position + (anchor.position - target.position), Vector3.up);
		} 

		private void CreateWorldAnchor() { 
			if(worldAnchor == null) {
				GameObject worldAnchorGO = new GameObject();
				worldAnchor = worldAnchorGO.transform;
				worldAnchorGO.name = "PopcornAnchor";
			}
		}

		private void CreateLocalAnchor() {
			// The parent is chosen only when the anchor is first created, so changing
			// animateInWorldSpace later has no effect on it.
			Transform parentAnchor = animateInWorldSpace ? worldAnchor : this.transform;
			if (localAnchor == null) {
				GameObject localAnchorGO = new GameObject();
				localAnchor = localAnchorGO.transform;
				localAnchor.transform.SetParent(parentAnchor);
				localAnchor.localPosition = Vector3.zero;
				localAnchorGO.name = "LocalAnchor";
			}
		}

		private void PrimeTransforms() {
			if(localAnchor != null) {
				// Only an anchor parented to the world anchor needs the emitter's position and
				// scale copied; an anchor parented to the emitter already follows it.
				if(localAnchor.parent == worldAnchor) {
					localAnchor.position = this.transform.position;
					localAnchor.localScale = this.transform.localScale;
				}
				// Faces the camera when either transform has moved; otherwise the anchor copies
				// the emitter's rotation.
				if(referenceCamera != null && (transform.hasChanged || referenceCamera.transform.hasChanged)) {
					BillboardToTarget(localAnchor, referenceCamera.transform);
				} else {
					localAnchor.rotation = transform.rotation;
				}
			}
		}

		private void CreatePool() {
			// popcornPoolSize is a fixed capacity. FirePopcorn does nothing while every particle
			// is in use.
			popcornReferences = new PopcornParticle[popcornPoolSize];
			for(int i = 0; i < popcornPoolSize; i++) {
				popcornReferences[i] = Instantiate<PopcornParticle>(popcornParticle) as PopcornParticle;
				popcornReferences[i].parentContext = this;

				popcornReferences[i].transform.SetParent(localAnchor);
				popcornReferences[i].transform.localPosition = Vector3.zero;
				popcornReferences[i].transform.localRotation = Quaternion.identity;
				popcornReferences[i].transform.localScale = Vector3.one;
			}
			emitterPool = new Stack<PopcornParticle>(popcornReferences);
		}

		public void FirePopcorn(
			string text, 
			PopcornDisplay ptcs = PopcornDisplay.None
		) {
			CreateWorldAnchor();
			CreateLocalAnchor();
			PrimeTransforms();
			if(popcornReferences == null) {
				CreatePool();
			}

			// Emits only if the emitter is active in the hierarchy, which StartCoroutine requires.
			// The prefab must be exactly PopcornTextParticle, so a PopcornUITextParticle prefab
			// never emits here. A free particle must also be available; otherwise the call does
			// nothing.
			if(this.gameObject.activeInHierarchy 
				&& popcornParticle.GetType() == typeof(PopcornTextParticle)
				&& emitterPool.Count > 0
			) {
				PopcornTextParticle popcorn = emitterPool.Pop() as PopcornTextParticle;
				StartCoroutine(TextEmitter(
					popcorn,
					ReturnPopcornToPool, text, ptcs
				));
			}
		}

		private IEnumerator TextEmitter(
			PopcornTextParticle popcorn, Action<PopcornParticle> callback, 
			String text = "", PopcornDisplay state = PopcornDisplay.None
		) {
			// The particle goes back to the pool only after Emit ends, which waits for the
			// animation's completion event.
			popcorn.Set(text, state);
			yield return StartCoroutine(popcorn.Emit());
			callback(popcorn);
		}

		private void ReturnPopcornToPool(PopcornParticle popcorn) {
			emitterPool.Push(popcorn);
		}
	}
}
