/*
 * One row that lists an external ID by provider and value. Populate stores the row's unlink
 * action, and clicking the row hands that action to the shared context panel, which runs it only
 * when its own button is pressed.
 */
using System;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_ExternalIDEntryOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text providerText;
        [SerializeField] private TMP_Text valueText;
        [SerializeField] private AT_ContextActionDetailOrg contextDetail;

        private Action contextAction;

        public void OnClick()
        {
            // The prompt text is read back from the displayed labels, so it shows whatever
            // Populate last set.
            this.contextDetail.Populate($"Remove External ID from account?\nProvider: {this.providerText.text}\nValue: {this.valueText.text}", "Unlink ID", this.contextAction);
        }

        public void Populate(string provider, string value, Action contextAction)
        {
            this.gameObject.SetActive(true);
            this.providerText.text = provider;
            this.valueText.text = value;
            this.contextAction = contextAction;
        }
    }
}
