/*
 * Drives a speaker portrait panel. SetSpeaker hides the panel and stores the speaker's sprite.
 * Highlight shows the panel in full color with the enabled background and frame sprites, and Dim
 * greys it with the disabled ones. If the speaker or its image is null, Highlight and Dim do
 * nothing. Background and frame swaps are skipped when the image or sprite field is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;

namespace jalvabex.prirovex.monocle {
	public class FtueSpeakerImagePanel : MonoBehaviour {

		[SerializeField]
		private Image speakerBkgImage;

		[SerializeField]
		private Image speakerImage;

		[SerializeField]
		private Image speakerFrameImage;

	    [SerializeField]
		private Sprite disabledBkg;

		[SerializeField]
		private Sprite enabledBkg;

		[SerializeField]
		private Sprite disabledFrame;

		[SerializeField]
		private Sprite enabledFrame;

		private bool useSpeaker;

		public void SetSpeaker(FtueSpeaker speaker)
		{
			var speakerImage = speaker != null ? speaker.image : null;
			// Hidden on every assignment; only Highlight turns it back on.
			gameObject.SetActive(false);
			if( speakerImage == null)
			{
				useSpeaker = false;
			}
			else
			{
				useSpeaker = true;
				this.speakerImage.sprite = speakerImage; 
			}
		}

		public void Highlight()
		{
			if( useSpeaker)
			{
				gameObject.SetActive(true);
				speakerImage.color = Color.white;

				if( speakerBkgImage != null && enabledBkg != null)
				{
					speakerBkgImage.sprite = enabledBkg;
				}

				if( speakerFrameImage != null && enabledFrame != null)
				{
					speakerFrameImage.sprite = enabledFrame;
				}
			}
		}

		public void Dim()
		{
			if( useSpeaker)
			{
				// Leaves the active state alone, so a panel not yet highlighted stays hidden.
				speakerImage.color = Color.grey;

				if( speakerBkgImage != null && disabledBkg != null)
				{
					speakerBkgImage.sprite = disabledBkg;
				}

				if( speakerFrameImage != null && disabledFrame != null)
				{
					speakerFrameImage.sprite = disabledFrame;
				}
			}
		}
	}
}
