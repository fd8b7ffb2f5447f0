/*
 * Shows a one-button confirmation popup. Populate overwrites only the labels that have non-empty
 * text, toggles the optional cancel button and stores the callback. OK hides all popups and then
 * invokes the callback. Cancel only hides the popups.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	[Serializable]
	public class Panel1ChoiceInfo
	{
		public string titleText;
		public string descriptionText;
		public string confirmButtonText;
		public Action callback;
        public bool useCancelButton;
    }

	public class Panel1ChoiceOrganizer : MonoBehaviour 
	{
		public TMP_Text titleLabel;
		public TMP_Text descriptionLabel;
		public Button confirmButton;
		public TMP_Text confirmButtonText;
        public GameObject cancelButton;
		Action callback;

		PopupManagerView parentView;
		
		void Start ()
		{
			// The parent PopupManagerView is taken from the direct parent during Start, so the
			// buttons rely on Start having run.
			parentView = transform.parent.GetComponent<PopupManagerView>();
		}

		void Update ()
		{
		}

		public void Populate(Panel1ChoiceInfo data)
        {
            if (string.IsNullOrEmpty(data.titleText) == false)
			{
				titleLabel.text = data.titleText;
			}
			
			if (string.IsNullOrEmpty(data.descriptionText) == false)
			{
                descriptionLabel.text = data.descriptionText; 
			}
			
			if (string.IsNullOrEmpty(data.confirmButtonText) == false)
			{
				confirmButtonText.text = data.confirmButtonText;
			}

            // The cancel button is shown only when useCancelButton is true.
            cancelButton.SetActive(data.useCancelButton);
            
            callback = data.callback;
		}
        
		public void OnOkButton()
        {
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
			parentView.HideAllPopups();

			if(callback != null)
            {
                callback();
            }
        }

        public void OnCancelButton()
        {
            // Cancel closes the popups without invoking the stored callback.
            parentView.HideAllPopups();
        }
	}
}
