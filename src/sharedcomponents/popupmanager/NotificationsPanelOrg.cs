/*
 * A popup panel that stores an optional accept action when shown; its OK and Cancel handlers both
 * call HideAllPopups on the parent PopupManagerView, and only OK then runs the stored action.
 */
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;

using System;

namespace jalvabex.prirovex.sharedcomponents.popupmanager {
    public class NotificationsPanelOrg : MonoBehaviour {
        /// <summary>
        /// Assigned in Start from the parent object, so the button handlers need Start to have run
        /// first.
        /// </summary>
        PopupManagerView parentView;
        /// <summary>
        /// Replaced on each Show call; if it is null, OK only hides the popups.
        /// </summary>
        Action acceptCallback=null;

        public NotificationsPanelOrg(){
        }

        private void Start() {
            // Get my reference to the PopupManagerView
            parentView = transform.parent.GetComponent<PopupManagerView>();
        }

        public void Show(Action callback) {
            acceptCallback = callback;

            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        public void OnOkButton()
        {
            parentView.HideAllPopups();
            
            // Runs after HideAllPopups, and only if Show was given a non-null action.
            if(acceptCallback != null)
                acceptCallback();
        }

        public void OnCancelButton()
        {
            parentView.HideAllPopups();
        }
    }
}
