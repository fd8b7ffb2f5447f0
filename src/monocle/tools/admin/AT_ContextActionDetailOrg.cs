/*
 * A shared action panel: Populate shows a message, labels the button and stores the action that
 * OnClick runs, and Clear empties both texts, drops the action and hides the panel.
 */
using System;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_ContextActionDetailOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text detailsText;
        [SerializeField] private TMP_Text buttonText;

        private Action clickAction;

        public void OnClick()
        {
            clickAction?.Invoke();
        }

        public void Populate(string text, string buttonText, Action clickAction)
        {
            this.gameObject.SetActive(true);
            this.detailsText.SetText(text);
            this.buttonText.SetText(buttonText);
            this.clickAction = clickAction;
        }

        public void Clear()
        {
            this.detailsText.SetText(string.Empty);
            this.buttonText.SetText(string.Empty);
            // Once the action is dropped, a click that arrives after Clear does nothing.
            clickAction = null;
            this.gameObject.SetActive(false);
        }
    }
}
