/*
 * A confirmation dialog that locks its confirm button for ten seconds. Present resets the timer,
 * disables the button and installs a closure that Update runs every frame. The closure counts down
 * on the button label, then enables the button and replaces itself with a no-op. Confirm and
 * cancel both close the dialog and then run their optional callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_SecondWarningOrg : MonoBehaviour
    {
		[SerializeField]
		TextMeshProUGUI detailsText;
        [SerializeField]
        Button confirmButton;
        [SerializeField]
        TMP_Text confirmText;
        [SerializeField]
        AT_Screen screen;

		private Action confirmCallback;
		private Action cancelCallback;

        const double waitSeconds = 10.0;
        double timeUp = 0.0;

        /// <summary>
        /// This is a no-op except while a countdown is running.
        /// </summary>
        Action activateButton = () => { };

        void Update()
        {
            activateButton();
        }

        public void Present(string details, Action confirm, Action cancel = null)
        {
            timeUp = 0.0;
            confirmButton.interactable = false;
            activateButton = () =>
            {
                timeUp += Time.deltaTime;
                if (timeUp > waitSeconds)
                {
                    confirmText.text = "Confirm";
                    confirmButton.interactable = true;
                    // Swapping in a no-op stops the counting once the button is enabled.
                    activateButton = () => { };
                }
                else
                {
                    // The label shows the time left, so after 2.5 seconds it reads "07.50".
                    confirmText.text = (waitSeconds - timeUp).ToString("00.00");
                }
            };
            gameObject.SetActive(true);
            screen.Activate();
            confirmCallback = confirm;
            cancelCallback = cancel;
            detailsText.SetText(details);
		}

        public void OnConfirm()
        {
            // The dialog closes before the callback runs. OnClose resets the countdown and hides
            // the object, so closing afterwards would undo any Present the callback made.
            OnClose();
            if(confirmCallback != null)
			{
				confirmCallback();
			}
        }

        public void OnCancel()
        {
			OnClose();
			if (cancelCallback != null)
			{
				cancelCallback();
			}
        }

        void OnClose()
        {
            activateButton = () => { };
            screen.DeActivate();
            gameObject.SetActive(false);
			// The details text is reset to a default message for the next time the dialog opens.
			detailsText.SetText("Something dangerous is going on!");
        }
    }
}
