/*
 * Moves a camera from a start locator to an end locator through a small per-frame state machine.
 * Start pins the camera at the start locator until StartAnimation switches to PlayStart. Then each
 * AnimationCurve maps elapsed time to a blend between the locators' positions and forward vectors.
 * After the middle phase it settles in SetEnd, where the camera stays where it was last placed.
 */
using System;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents;

namespace jalvabex.prirovex.monoclesandbox {

	public class CameraLocatorOrg : MonoBehaviour {

		public enum CameraLocatorState {
			SetStart = 0,
			PlayStart,
			PlayMiddle,
			SetEnd,
		}

		public CameraLocatorState cameraState;

		[Header("Camera and Placements")]
		public Camera battleSetCamera;
		public Transform startLocator;
		public Transform endLocator;

		[Header("Start Key")]
		public CameraLocatorAnimation cameraMoveStart = new CameraLocatorAnimation();
		public CameraLocatorAnimation cameraRotateStart = new CameraLocatorAnimation();

		[Header("Middle Key")]
		public CameraLocatorAnimation cameraMoveMiddle = new CameraLocatorAnimation();
		public CameraLocatorAnimation cameraRotateMiddle = new CameraLocatorAnimation();

		/// <summary>
		/// Elapsed seconds in the current run; SetEnd holds it at -1 and SetStart resets it to 0.
		/// </summary>
		[DisableField]
		[SerializeField]
		private float currentStateTime = -1.0f;

		[Serializable]
		public class CameraLocatorAnimation {
			public AnimationCurve curve = new AnimationCurve();
			public float duration = 1.0f;

			/// <summary>
			/// Clamps time to the duration and normalizes it to 0..1 before sampling, e.g. time
			/// 0.75 with duration 1.5 samples the curve at 0.5; duration must be positive, since
			/// zero gives 0/0.
			/// </summary>
			public float Evaluate(float time) {
				return curve.Evaluate(Mathf.Clamp(time, 0, duration) / duration);
			}
		}

		private void Start() {
			// Only the camera is checked; both locators must also be assigned, because Update and
			// OnDrawGizmos read them.
			if (battleSetCamera == null) {
				throw new UnityException(string.Format("[{0}] This camera locator is not configured properly.", this.GetType().Name));
			}
			cameraState = CameraLocatorState.SetStart;
		}

		private void Update() {
			currentStateTime += Time.deltaTime;

			switch (cameraState) {

				case CameraLocatorState.SetStart:
				// Runs every frame in this state, keeping the camera pinned at the start locator
				// and the clock at zero.
				ResetSetStart();
				break;

				case CameraLocatorState.PlayStart:
				// LerpUnclamped lets curve values outside 0..1 overshoot past either locator.
				battleSetCamera.transform.position = Vector3.LerpUnclamped(startLocator.position, endLocator.position, cameraMoveStart.Evaluate(currentStateTime));
				battleSetCamera.transform.forward = Vector3.LerpUnclamped(startLocator.forward, endLocator.forward, cameraRotateStart.Evaluate(currentStateTime));
				// Advances once the longer of the two durations has passed, e.g. move 1.0 and
				// rotate 1.5 switch at 1.5 seconds.
				if (currentStateTime >= Mathf.Max(cameraMoveStart.duration, cameraRotateStart.duration)) {
					cameraState = CameraLocatorState.PlayMiddle;
				}
				break;

				case CameraLocatorState.PlayMiddle:
				// currentStateTime is not reset between phases, so these durations are measured
				// from the start of PlayStart.
				battleSetCamera.transform.position = Vector3.LerpUnclamped(endLocator.position, endLocator.position, cameraMoveMiddle.Evaluate(currentStateTime));
				battleSetCamera.transform.forward = Vector3.LerpUnclamped(endLocator.forward, endLocator.forward, cameraRotateMiddle.Evaluate(currentStateTime));
				if (currentStateTime >= Mathf.Max(cameraMoveMiddle.duration, cameraRotateMiddle.duration)) {
					cameraState = CameraLocatorState.SetEnd;
				}
				break;

				case CameraLocatorState.SetEnd:
				currentStateTime = -1.0f;
				break;
			}
		}

		private void ResetSetStart() {
			battleSetCamera.transform.position = startLocator.position;
			battleSetCamera.transform.forward = startLocator.forward;
			currentStateTime = 0.0f;
		}

		/// <summary>
		/// Resetting first means a call mid-animation restarts from the start locator at time zero.
		/// </summary>
		public void StartAnimation() {
			ResetSetStart();
			cameraState = CameraLocatorState.PlayStart;
		}

		[ContextMenu("Play")]
		private void DebugTestPlayAnimation() {
			StartAnimation();
		}

		[ContextMenu("Reset to Default View")]
		private void DebugSetCameraToRestingPos() {
			battleSetCamera.transform.position = endLocator.position;
			battleSetCamera.transform.forward = endLocator.forward;			
			cameraState = CameraLocatorState.SetEnd;
		}

		private void OnDrawGizmos() {
			Gizmos.color = Color.green;
			Gizmos.DrawLine(startLocator.position, endLocator.position);
			Gizmos.DrawLine(startLocator.position, startLocator.position + (startLocator.forward * 0.5f));
			Gizmos.DrawLine(endLocator.position, endLocator.position + (endLocator.forward * 0.5f));
		}
	}
}
