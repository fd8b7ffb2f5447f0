/*
 * Shows the speaker's localized name. SetSpeaker fills the text when the name key is non-empty and
 * records whether it did. Show activates the panel only when asked and a name exists.
 */
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;

namespace jalvabex.prirovex.monocle {
	public class FtueSpeakerNamePanel : MonoBehaviour {

		[SerializeField]
		private TMP_Text nameText;

		private bool hasName;

		public void SetSpeaker(FtueSpeaker speaker)
		{
			if( speaker != null && !string.IsNullOrEmpty(speaker.nameLoc))
			{
				hasName = true;			
				SetName(speaker.nameLoc);
			}
			else
			{
				hasName = false;
			}
		}

		public void Show(bool shouldShow)
		{
			// Before any SetSpeaker call hasName is false, so the panel stays hidden.
			gameObject.SetActive(shouldShow && hasName);
		}

		public void SetName(string locText)
		{
			nameText.text = LocalizationManager.GetInstance().GetString(locText);
		}

	}
}
