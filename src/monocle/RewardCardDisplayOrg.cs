/*
 * Drives a camera-rendered card plane and a hologram overlay for three display states: off, full
 * card, or shard. UpdateState applies the serialized state by toggling the camera, the plane and
 * the effect, setting the overlay alpha, and positioning the plane. SetFading and SetFadeImmediate
 * then move the overlay colour between a cached start colour and a fully transparent copy of it.
 * That cache is filled on the first UpdateState call, so a state should be set before any fading
 * is used.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents;

namespace jalvabex.prirovex.monocle
{
	public class RewardCardDisplayOrg : MonoBehaviour
	{
		public enum RewardCardDisplayState
		{
			Off,
			Card,
			Shard
		}

		[SerializeField] private Camera renderingCamera;
		[SerializeField] private GameObject cardDisplayPlane;
		[SerializeField] private MonocleHologramEffect effect;
		[SerializeField] private RewardCardDisplayState currentState;
		[Space]
		[SerializeField] private Vector3 cardDefaultPosition;
		[SerializeField] private Vector3 cardDefaultRotation;
		[SerializeField] private Vector3 cardDefaultScale;
		[SerializeField] private Vector3 shardPositionCorrection;
		public Transform characterAnchor;
		
		public float fadingTime = 0.15f;
		public AnimationCurve fadingCurve = new AnimationCurve();
		
		/// <summary>
		/// True once the overlay has been faded toward transparent; the fade methods do nothing
		/// when asked for the state already held.
		/// </summary>
		private bool fadingEnabled = false;
		private Color fadingColorStart;
		private Color fadingColorTarget;
		private Color fadingColorAlphaCache;
		private bool fadingColorCached = false;
		
		/// <summary>
		/// Runs once: it stores the overlay colour as the fade start, a copy with alpha 0 as the
		/// fade target, and a copy of the original alpha for restoring later.
		/// </summary>
		private void CacheFadingColors()
		{
			if (!fadingColorCached)
			{
				fadingColorStart = effect.overlayFill;
				fadingColorTarget = new Color(fadingColorStart.r, fadingColorStart.g, fadingColorStart.b, 0f);
				fadingColorAlphaCache = fadingColorStart;

				fadingColorCached = true;
			}
		}
		
		#region Editor Methods
		private void OnValidate()
		{
			// Inspector edits apply the state only when all three scene references are assigned,
			// because UpdateState dereferences each of them.
			if (renderingCamera == null ||
			    cardDisplayPlane == null ||
			    effect == null)
				return;

			UpdateState();
		}
		#endregion
		
		/// <summary>
		/// Destroys every child object under characterAnchor.
		/// </summary>
		public void Reset()
		{
			foreach (Transform child in characterAnchor)
				Destroy(child.gameObject);
		}
		
		public void UpdateState()
		{
			CacheFadingColors();
			
			switch (currentState)
			{
				case RewardCardDisplayState.Card:
					renderingCamera.enabled = true;
					cardDisplayPlane.SetActive(true);
					
					effect.effectEnabled = false;
					
					// The cached alpha is restored on the Color32 scale (0 to 255), so 255 makes
					// the overlay opaque for a card, and the fade start is raised to 1 to match.
					effect.overlayFill.a = 255;
					fadingColorStart.a = 1.0f;
					cardDisplayPlane.transform.position = cardDefaultPosition;
					break;
				case RewardCardDisplayState.Shard:
					renderingCamera.enabled = true;
					cardDisplayPlane.SetActive(true);
					
					effect.effectEnabled = true;
					
					// Shard and Off restore the originally cached alpha, converted from the 0 to 1
					// float scale to a byte through the Color32 cast.
					fadingColorStart.a = fadingColorAlphaCache.a;
					effect.overlayFill.a = ((Color32)fadingColorStart).a;
					// Shard mode offsets the plane from the card default position by
					// shardPositionCorrection.
					cardDisplayPlane.transform.position = cardDefaultPosition + shardPositionCorrection;
					break;
				case RewardCardDisplayState.Off:
				default:
					renderingCamera.enabled = false;
					cardDisplayPlane.SetActive(false);
					
					effect.effectEnabled = false;

					fadingColorStart.a = fadingColorAlphaCache.a;
					effect.overlayFill.a = ((Color32)fadingColorStart).a;
					cardDisplayPlane.transform.position = cardDefaultPosition;
					break;
			}
		}
		
		public void SetState(RewardCardDisplayState state)
		{
			currentState = state;
			UpdateState();
		}
		
		public void SetState(int state)
		{
			// Integer entry point: 1 maps to Card and 2 to Shard by enum order. An undefined value
			// such as 5 logs an error and leaves the state unchanged.
			if (Enum.IsDefined(typeof(RewardCardDisplayState), state))
				SetState((RewardCardDisplayState)state);
			else
				Debug.LogErrorFormat("[{0}] {1} value {2} is undefined.", GetType().Name, typeof(RewardCardDisplayState).Name, state);
		}
		
		public Coroutine SetFading(bool value)
		{
			return StartCoroutine(ApplyFading(value));
		}
		
		private IEnumerator ApplyFading(bool value)
		{
			// The flag changes before the animation starts, so a repeated request with the same
			// value exits at once.
			if (value == fadingEnabled)
			    yield break;
			
			fadingEnabled = value;
			
			// Enabling fades from the start colour to the transparent target, and disabling runs
			// the same pair in reverse.
			Color start = fadingEnabled ? fadingColorStart : fadingColorTarget;
			Color target = fadingEnabled ? fadingColorTarget : fadingColorStart;
			
			float time = 0.0f;

            effect.overlayFill = (Color32)start;

			while (time < fadingTime)
			{
				// The elapsed fraction is shaped by fadingCurve. With the default fadingTime of
				// 0.15, at 0.075 seconds the curve is sampled at 0.5.
				float curveTime = fadingCurve.Evaluate(time / fadingTime);

                effect.overlayFill = (Color32)Color.Lerp(start, target, curveTime);

				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

            // The loop can stop short of the curve's end, so the target colour is written
            // explicitly to finish exactly on it.
            effect.overlayFill = (Color32)target;
		}
		
		/// <summary>
		/// Like ApplyFading, but it jumps straight to the final colour within the same call.
		/// </summary>
		public void SetFadeImmediate(bool value)
		{
			if (value == fadingEnabled)
				return;
			
			fadingEnabled = value;

            effect.overlayFill = (Color32)(fadingEnabled ? fadingColorTarget : fadingColorStart);
		}
		
		#region Methods as context for easy display configuration
		[ContextMenu("Capture Current Position", false)]
		public void SetCurrentPosition()
		{
			cardDefaultPosition = cardDisplayPlane.transform.position;
		}
		
		/// <summary>
		/// Validator for the context menu item: it is enabled only when the plane has moved away
		/// from the stored default position.
		/// </summary>
		[ContextMenu("Capture Current Position", true)]
		public bool SetCurrentPositionValidate()
		{
			return cardDefaultPosition != cardDisplayPlane.transform.position;
		}
		#endregion
	}
}
