/*
 * Confirmation dialog with an optional cancel: Present shows the details and stores both
 * callbacks, and either button closes the dialog first and then runs its own callback, if any.
 */
using System;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_MinorWarning : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI detailsText;
        [SerializeField] private AT_Screen screen;

        private Action confirmCallback;
        private Action cancelCallback;

        public void Present(string details, Action confirm, Action cancel = null)
        {
            this.gameObject.SetActive(true);
            this.screen.Activate();
            this.confirmCallback = confirm;
            this.cancelCallback = cancel;
            this.detailsText.SetText(details);
        }

        public void OnConfirm()
        {
            // Closing before invoking means a callback that calls Present again leaves a freshly
            // opened dialog, not one hidden afterwards.
            OnClose();
            this.confirmCallback?.Invoke();
        }

        public void OnCancel()
        {
            OnClose();
            this.cancelCallback?.Invoke();
        }

        private void OnClose()
        {
            this.screen.DeActivate();
            this.gameObject.SetActive(false);
            // Resets the text to a generic warning, which is what shows if the dialog is next
            // activated without Present.
            this.detailsText.SetText("Something dangerous is going on!");
        }
    }
}
