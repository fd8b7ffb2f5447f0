/*
 * Popup shown to a banned player. Show stores the close callback and activates the popup. The OK
 * button hides it and then calls that callback if one was set. The support button plays a click
 * sound and opens a support web page.
 */
using System;
using UnityEngine;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
    public class PlayerBannedPopupView : View
    {
        public Action closedCallback;

        public PlayerBannedPopupView()
        {
        }

        public void Show(PlayerBannedPopupViewParams viewParams)
        {
            // Each Show replaces the stored callback, so only the most recent caller is notified
            // on OK.
            this.closedCallback = viewParams.closedCallback;

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnOkButton()
        {
            Hide();

            if (closedCallback != null)
            {
                closedCallback();
            }
        }

        public void OnContactCustomerSupport()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

            Application.OpenURL("https://www.publisher.example/support");
        }
    }
}
