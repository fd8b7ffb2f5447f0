/*
 * Shows a text-entry popup with a title and a length limit, and filters the typed text on every
 * change. Populate resets the field and stores the confirm and cancel callbacks. Each button hides
 * all popups, invokes its callback and plays a close sound.
 */
using UnityEngine;
using System;
using TMPro;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	[Serializable]
	public class PanelTextInputParams
	{
        public string titleText;
        public int maxLength;
        /// <summary>
        /// Receives the entered text when confirm is pressed.
        /// </summary>
        public Action<string> confirmButtonCallback;
        public Action cancelButtonCallback;
    }

	public class PanelTextInputOrg : MonoBehaviour 
	{
		[SerializeField] private TMP_Text titleLabel;
		[SerializeField] private TMP_InputField input;
        
		Action<string> confirmButtonCallback;
        Action cancelButtonCallback;

        PopupManagerView parentView;
                
		void Start ()
		{
			// parentView is set only here, so the button handlers depend on Start having run
			// first.
			parentView = transform.parent.GetComponent<PopupManagerView>();
		}

		private void Update()
		{
		}

        public void OnTextValueChanged()
        {
			// Every edit is passed through the displayable-characters filter and written back into
			// the field.
			input.text = LocalizationManager.GetDisplayableCharactersString(input.text);
        }

        public void Populate(PanelTextInputParams data)
        {
            // An empty title leaves the label's current text in place.
            if (string.IsNullOrEmpty(data.titleText) == false)
			{
				titleLabel.text = data.titleText;
			}
			
            confirmButtonCallback = data.confirmButtonCallback;
            cancelButtonCallback = data.cancelButtonCallback;

			input.text = string.Empty;
			// In TextMeshPro a character limit of zero means no limit, so a maxLength of 0 allows
			// text of any length.
			input.characterLimit = data.maxLength;
			input.contentType = TMP_InputField.ContentType.Autocorrected;
			input.keyboardType = TouchScreenKeyboardType.Default;
		}
        
		public void OnConfirmButton()
        {
            parentView.HideAllPopups();
			// The confirm callback gets the text as it is after filtering.
			if(confirmButtonCallback != null){confirmButtonCallback(input.text);}
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
        }

        public void OnCancelButton()
        {
            parentView.HideAllPopups();
            if(cancelButtonCallback != null){cancelButtonCallback();}
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
        }
	}
}
