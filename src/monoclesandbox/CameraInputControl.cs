/*
 * Orbits, zooms and refocuses a camera around this object using touch input. Each LateUpdate
 * samples touches, then turns the gesture into pending state: one finger sets a rotation step, two
 * fingers move a zoom fraction between a near and a far point, and a short tap sets a new pivot
 * height. Shared flags then decide which of RotateCamera, ZoomCamera and MoveCameraFocus run, and
 * the hold timer is advanced last, so the next frame's tap check sees this frame's timer. Rotation
 * and refocus move only this transform, so the camera follows only if it is its child.
 */
using System.Collections;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	public class CameraInputControl : MonoBehaviour
	{
		[SerializeField] private Camera mainCamera = null;
		[SerializeField] private float minCameraHeight = 0.0f;
		[SerializeField] private float zoomSpeed = 15.0f;
		[SerializeField] private float maxCameraHeight = 5.0f;
		[SerializeField] private float minZoomMagnitude = 1.0f;
		[SerializeField] private float maxZoomMagnitude = 5.0f;
		[SerializeField] private float turnXSpeed = 4.0f;
		[SerializeField] private float turnYSpeed = 4.0f;
        [SerializeField] private bool disableInput = false;

        private Transform mainCameraTransform;
        private Touch touchOne;
		private Touch touchTwo;
		/// <summary>
		/// Last frame's touch count, used to detect the frame on which every finger lifts.
		/// </summary>
		private int previousTouchCount;
		private int currentTouchCount;
		private bool touchReleased;

		private Vector3 oldInputPosition;
		private Vector3 inputPosition;
		/// <summary>
		/// Seconds of continuous input; over 0.2 counts as a hold, which stops a release from
		/// refocusing.
		/// </summary>
		private float holdInputTimer;
		private bool isHoldingInput;
		private bool isInputHappening;

		private float horizontalRotation;
		private float verticalPitch;
		private bool rotationHasChanged = true;

		private float oldZoomPositionLerp;
		/// <summary>
		/// 0 puts the camera at the near point and 1 at the far point; it starts at the far point.
		/// </summary>
		private float zoomPositionLerp = 1.0f;
		private Vector3 baseZoomPosition;
		private Vector3 maxZoomPosition;
		private bool zoomHasChanged = true;

		private bool focusHasChanged;
		private Vector3 focusPosition;
		private Vector3 oldFocusPosition;

		void Start() 
		{
			if(mainCamera == null) return;
			mainCameraTransform = mainCamera.transform;
            mainCameraTransform.localPosition = new Vector3(0.0f, 1.0f, -3.0f);
			mainCameraTransform.LookAt(transform.position, Vector3.up);

			// Zoom endpoints lie on the pivot-to-camera line, so they are primed after placement;
			// ZoomCamera then moves the camera from about 3.16 to 5 units away, since the fraction
			// starts at 1.
			PrimeZoomPositions();

            RotateCamera();
            ZoomCamera();
        }

		void LateUpdate() 
		{
			if(mainCameraTransform == null) return;

			UpdateInputs();

			// Unity never clears hasChanged by itself and it is not cleared here, so once set the
			// aim is refreshed every frame.
			if(mainCameraTransform.hasChanged || transform.hasChanged)
			{
				mainCameraTransform.LookAt(transform.position, Vector3.up);
			}

            if (!disableInput)
            {
                // A tap is a release after at most 0.2 s of input; isHoldingInput still holds last
                // frame's value because the timer updates at the end.
                bool stopMoveHappening = touchReleased && !isHoldingInput;
                bool monoInputHappening = currentTouchCount == 1;
                bool duoInputHappening = currentTouchCount == 2;

                if (stopMoveHappening) UpdateCameraFocus();

                if (monoInputHappening)
                    UpdateCameraRotation();
                else
                    StopUpdateCameraRotation();

                if (duoInputHappening)
                    UpdateCameraZoom();
                else
                    StopUpdateCameraZoom();
            }
            else
            {
                StopUpdateCameraRotation();
            }

			// The flags are cleared only by the Stop methods. The rotation flag is also cleared while
			// input is disabled, but the zoom flag keeps re-applying the last zoom every frame.
			if(rotationHasChanged)
			{
				RotateCamera();
			}

			if(zoomHasChanged)
			{
				ZoomCamera();
			}

			if(focusHasChanged)
			{
				MoveCameraFocus();
			}

			UpdateHoldTimer();
		}

		void UpdateInputs()
		{
			currentTouchCount = Input.touchCount;
			// True only on the first frame with no touches after one or more.
			touchReleased = currentTouchCount == 0 && previousTouchCount > 0;		

			// touchOne and touchTwo keep their last values when fewer fingers are down, so on the
			// release frame touchOne still holds the lifted finger.
			if(currentTouchCount >= 1)
				touchOne = Input.GetTouch(0);
				
			if(currentTouchCount == 2) 
				touchTwo = Input.GetTouch(1);

			isInputHappening = currentTouchCount > 0;

			// Save current touch count to be get next frame
			previousTouchCount = currentTouchCount;
		}

		void UpdateHoldTimer()
		{
			if (isInputHappening)
			{
				holdInputTimer += Time.deltaTime;
			} else
			{
				holdInputTimer = 0f;
				isHoldingInput = false;
			}

			// With the timer reset to 0 this also yields false; at 60 fps the hold flag turns on
			// after roughly a dozen frames.
			isHoldingInput = holdInputTimer > 0.2f;
		}

		void UpdateCameraFocus()
		{
			// Keeps the pivot's x and z; only its height is replaced.
			focusPosition = transform.position;

			inputPosition = touchOne.position;
			// Setting depth to the pivot distance projects the tap onto a plane through the pivot;
			// its world y, clamped to the height limits, becomes the new height.
			inputPosition.z = (focusPosition - mainCameraTransform.position).magnitude;

			focusPosition.y = Mathf.Clamp(mainCamera.ScreenToWorldPoint(inputPosition).y, minCameraHeight, maxCameraHeight);

			// Only the next tap changes this flag, so while it is set MoveCameraFocus re-pins the
			// pivot to focusPosition every frame.
			focusHasChanged = oldFocusPosition != focusPosition;
		}

		void UpdateCameraRotation()
		{
			inputPosition = touchOne.position;

			// Reduces to minus the finger's movement; only its direction is used, so each dragged
			// frame turns by a fixed step. A drag to the right gives x = -1 and a yaw of
			// +turnXSpeed degrees.
			Vector2 touchDelta = (touchOne.position - touchOne.deltaPosition) - (Vector2)inputPosition;

			// Both axes share one normalized vector, so a diagonal drag splits the step, about
			// 2.83 per axis at speed 4.
			horizontalRotation = touchDelta.normalized.x * -turnXSpeed;
			verticalPitch = touchDelta.normalized.y * turnYSpeed;

			rotationHasChanged = horizontalRotation != 0.0f || verticalPitch != 0.0f;
		}

		void StopUpdateCameraRotation()
		{
			if(rotationHasChanged)
			{
				rotationHasChanged = false;
			}
		}

		void UpdateCameraZoom()
		{
			Vector2 normalizedPosition 	 = NormalizeToScreenSpace(touchOne.position);
			Vector2 normalizedPositionDuo = NormalizeToScreenSpace(touchTwo.position);

			// Previous-frame finger positions, found by subtracting this frame's movement, in
			// screen fractions.
			Vector2 normalizedDelta		 = normalizedPosition - NormalizeToScreenSpace(touchOne.deltaPosition);
			Vector2 normalizedDeltaDuo	 = normalizedPositionDuo - NormalizeToScreenSpace(touchTwo.deltaPosition);

			float distance 			= (normalizedPosition - normalizedPositionDuo).magnitude;
			float distanceOld 		= (normalizedDelta - normalizedDeltaDuo).magnitude;

			// Positive when the fingers pinch together, pushing the fraction toward the far point;
			// e.g. closing by 0.02 of the screen at zoomSpeed 15 adds 0.3.
			float delta = distanceOld - distance;

			// Re-primed from the camera's current position, so the zoom line follows any rotation.
			PrimeZoomPositions();

			zoomPositionLerp = Mathf.Clamp01(zoomPositionLerp + (delta * zoomSpeed));
			
			zoomHasChanged = zoomPositionLerp != oldZoomPositionLerp;
		}

		void StopUpdateCameraZoom()
		{
			if(zoomHasChanged)
			{
				zoomHasChanged = false;
			}
		}

		void RotateCamera()
		{
			// Angles are in degrees about this transform's own axes.
			transform.Rotate(Vector3.up, horizontalRotation);
			transform.Rotate(Vector3.right, verticalPitch);
		}

		void ZoomCamera()
		{
			mainCameraTransform.position = Vector3.Lerp(baseZoomPosition, maxZoomPosition, zoomPositionLerp);

			oldZoomPositionLerp 	= zoomPositionLerp;
		}

		void MoveCameraFocus()
		{
			transform.position = focusPosition;

			oldFocusPosition = focusPosition;
		}



		// UTILS
		Vector2 NormalizeToScreenSpace(Vector2 position)
		{
			// Divides by the display resolution, not the window size; x 960 on a 1920-wide display
			// becomes 0.5.
			position.x /= Screen.currentResolution.width;
			position.y /= Screen.currentResolution.height;

			return position;
		}

		void PrimeZoomPositions()
		{
			// The near and far points sit minZoomMagnitude and maxZoomMagnitude along this
			// direction, 1 and 5 units by default.
			Vector3 pyramidPath 	= Vector3.Normalize(mainCameraTransform.position - transform.position);
			baseZoomPosition 	= transform.position + (pyramidPath * minZoomMagnitude);
			maxZoomPosition 	= transform.position + (pyramidPath * maxZoomMagnitude);
		}

        public void ToggleInput(bool value, bool lateUpdate = false)
        {
            if (lateUpdate)
            {
                // The field stores disabled state, hence the negation; the delayed path applies it
                // after the frame finishes rendering.
                StartCoroutine(LateUpdateEnableInput(!value));
            } else
            {
                disableInput = !value;
            }
        }

        public void FlipInput()
        {
            // Disables input for the rest of this frame and always re-enables it at end of frame.
            StartCoroutine(LateUpdateFlipInput());
        }

        private IEnumerator LateUpdateEnableInput(bool value)
        {
            yield return new WaitForEndOfFrame();
            disableInput = value;
        }

        private IEnumerator LateUpdateFlipInput()
        {
            disableInput = true;
            yield return new WaitForEndOfFrame();
            disableInput = false;
        }
	}
}
