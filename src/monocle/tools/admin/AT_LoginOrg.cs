/*
 * Login prompt for a named environment. Show clears both fields, focuses the user name and stores
 * the callback. OnConfirm hides the prompt, passes the user name and password to the callback as a
 * key-value pair, and then clears the password field.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_LoginOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text environmentText;
        [SerializeField] private TMP_InputField userName;
        [SerializeField] private TMP_InputField password;
        [SerializeField] private AT_Screen screen;

        private Action<KeyValuePair<string, string>> callback;

        public void Show(string env, Action<KeyValuePair<string, string>> callback)
        {
            this.callback = callback;
            this.environmentText.text = env;
            this.userName.text = string.Empty;
            this.password.text = string.Empty;
            this.gameObject.SetActive(true);
            this.screen.Activate();
            this.userName.ActivateInputField();
        }

        public void Hide()
        {
            this.screen.DeActivate();
            this.gameObject.SetActive(false);
        }

        public void OnConfirm()
        {
            Hide();
            this.callback(new KeyValuePair<string, string>(userName.text, password.text));
            // The password is cleared only after the callback has received it, and the user name
            // stays in its field until the next Show.
            this.password.text = string.Empty;
        }
    }
}
