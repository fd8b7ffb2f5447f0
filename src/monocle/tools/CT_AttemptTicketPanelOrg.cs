/*
 * Edits the optional attempt-ticket settings of a campaign definition by reading and writing its
 * attemptTicket. Show copies the ticket's values into the input fields and toggles, or shows the
 * no-ticket panel when there is no ticket. It then sets initialized and runs OnAnyValueChanged
 * once, so each field's interactable state matches its toggle. OnAnyValueChanged parses the field
 * text back into the ticket, and each toggle decides whether its setting is stored or set to null.
 * The add and remove buttons replace or clear the ticket and call Show again to redraw.
 */
using jalvabex.prirovex.monocle.tools;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_AttemptTicketPanelOrg : MonoBehaviour
    {
        [SerializeField]
        GameObject hasTicketPanel;
        [SerializeField]
        GameObject noTicketPanel;
        [SerializeField]
        TMP_InputField maxConcurrentInputField;
        [SerializeField]
        TMP_InputField maxDailyInputField;
        [SerializeField]
        Toggle canRegenerateToggle;
        [SerializeField]
        TMP_InputField regenIntervalSecondsInputField;
        [SerializeField]
        Toggle canResetToggle;
        [SerializeField]
        TMP_InputField resetHourInputField;
        [SerializeField]
        Toggle canBuyResetToggle;
        [SerializeField]
        TMP_InputField resetCostInputField;

        /// <summary>
        /// The definition being edited; every handler after Show reads and writes its
        /// attemptTicket, so Show must run before any of them.
        /// </summary>
        private CampaignDefinitionInfo currentCampaignDefinitionInfo;
        /// <summary>
        /// Stays false while Show fills the widgets, so OnAnyValueChanged ignores calls made before
        /// the fields hold a complete, loaded set of values.
        /// </summary>
        bool initialized = false;

        public void Show(CampaignDefinitionInfo cdi)
        {
            currentCampaignDefinitionInfo = cdi;
            gameObject.SetActive(true);

            // Lowered before any toggle or text is assigned, so a change handler reached while the
            // widgets are being filled returns early instead of writing half-loaded values back.
            initialized = false;
            if (currentCampaignDefinitionInfo.attemptTicket != null)
            {
                hasTicketPanel.SetActive(true);
                noTicketPanel.SetActive(false);

                // A toggle is on exactly when its setting is non-null on the ticket; null is how a
                // disabled regeneration, reset hour or bought reset is stored.
                canRegenerateToggle.isOn = currentCampaignDefinitionInfo.attemptTicket.regenIntervalSeconds != null;
                canBuyResetToggle.isOn = currentCampaignDefinitionInfo.attemptTicket.resetCost != null;
                canResetToggle.isOn = currentCampaignDefinitionInfo.attemptTicket.resetHour != null;

                maxConcurrentInputField.text = currentCampaignDefinitionInfo.attemptTicket.maxConcurrent.ToString();
                maxDailyInputField.text = currentCampaignDefinitionInfo.attemptTicket.maxDaily.ToString();

                if (currentCampaignDefinitionInfo.attemptTicket.regenIntervalSeconds != null)
                {
                    regenIntervalSecondsInputField.text = currentCampaignDefinitionInfo.attemptTicket.regenIntervalSeconds.ToString();
                }
                else
                {
                    // A numeric placeholder even when regeneration is off, so the int.Parse calls
                    // in OnAnyValueChanged still get valid text.
                    regenIntervalSecondsInputField.text = "0";
                }
                if (!string.IsNullOrEmpty(currentCampaignDefinitionInfo.attemptTicket.resetHour))
                {
                    resetHourInputField.text = currentCampaignDefinitionInfo.attemptTicket.resetHour;
                }
                else
                {
                    // Default reset time shown when none is stored, in the same
                    // hours:minutes:seconds text form the ticket keeps.
                    resetHourInputField.text = "00:00:00";
                }
                if (currentCampaignDefinitionInfo.attemptTicket.resetCost != null && currentCampaignDefinitionInfo.attemptTicket.resetCost.Count > 0)
                {
                    // Only the first cost option's quantity is shown and edited; any further cost
                    // options are left as they are.
                    resetCostInputField.text = currentCampaignDefinitionInfo.attemptTicket.resetCost[0].quantity.ToString();
                }
                else
                {
                    resetCostInputField.text = "0";
                }
            }
            else
            {
                hasTicketPanel.SetActive(false);
                noTicketPanel.SetActive(true);
            }

            initialized = true;
            // Applies the toggles once: for example, a ticket with no resetCost leaves
            // canBuyResetToggle off, so the cost field becomes non-interactable and resetCost
            // stays null.
            OnAnyValueChanged();
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnAnyValueChanged()
        {
            // Nothing to write when no ticket exists or Show is still filling the fields.
            if (!initialized || currentCampaignDefinitionInfo.attemptTicket == null)
            {
                return;
            }

            // int.Parse throws FormatException on empty or non-numeric text, so a cleared field
            // stops the method here and the settings below are not updated.
            currentCampaignDefinitionInfo.attemptTicket.maxConcurrent = int.Parse(maxConcurrentInputField.text);
            currentCampaignDefinitionInfo.attemptTicket.maxDaily = int.Parse(maxDailyInputField.text);
            currentCampaignDefinitionInfo.attemptTicket.regenIntervalSeconds = int.Parse(regenIntervalSecondsInputField.text);

            // With the toggle off the interval is stored as null and the field is locked; its text
            // is kept, so turning the toggle back on restores the last number typed.
            if (canRegenerateToggle.isOn)
            {
                currentCampaignDefinitionInfo.attemptTicket.regenIntervalSeconds = int.Parse(regenIntervalSecondsInputField.text);
                regenIntervalSecondsInputField.interactable = true;
            }
            else
            {
                currentCampaignDefinitionInfo.attemptTicket.regenIntervalSeconds = null;
                regenIntervalSecondsInputField.interactable = false;
            }

            if (canResetToggle.isOn)
            {
                // The reset hour is stored as the raw field text, with no format check.
                currentCampaignDefinitionInfo.attemptTicket.resetHour = resetHourInputField.text;
                resetHourInputField.interactable = true;
            }
            else
            {
                currentCampaignDefinitionInfo.attemptTicket.resetHour = null;
                resetHourInputField.interactable = false;
            }

            if (canBuyResetToggle.isOn)
            {
                // Turning the toggle on with no cost list creates a single Gem cost option, so
                // index 0 below always exists.
                if (currentCampaignDefinitionInfo.attemptTicket.resetCost == null
                    || currentCampaignDefinitionInfo.attemptTicket.resetCost.Count <= 0)
                {
                    currentCampaignDefinitionInfo.attemptTicket.resetCost = new List<CostOptionInfo>();
                    CostOptionInfo costOption = new CostOptionInfo();
                    costOption.currency = "Gem";
                    currentCampaignDefinitionInfo.attemptTicket.resetCost.Add(costOption);
                }
                currentCampaignDefinitionInfo.attemptTicket.resetCost[0].quantity = int.Parse(resetCostInputField.text);
                resetCostInputField.interactable = true;
            }
            else
            {
                // Turning the toggle off drops the whole cost list, including its currency and any
                // extra options.
                currentCampaignDefinitionInfo.attemptTicket.resetCost = null;
                resetCostInputField.interactable = false;
            }
        }

        public void OnOKButton()
        {
            Hide();
        }

        public void OnRemoveTicketButton()
        {
            // Clearing the ticket and calling Show switches the view to the no-ticket panel.
            currentCampaignDefinitionInfo.attemptTicket = null;
            Show(currentCampaignDefinitionInfo);
        }
        public void OnAddTicketButton()
        {
            // New tickets start with a midnight reset, a 50 Gem reset cost and 3 daily attempts;
            // Show then derives each toggle from which of these are non-null.
            FreeTicket newTicket = new FreeTicket();
            newTicket.resetHour = "00:00:00";
            // Reset Cost
            CostOptionInfo costOption = new CostOptionInfo();
            costOption.currency = "Gem";
            costOption.quantity = 50;
            newTicket.resetCost.Add(costOption);

				newTicket.maxDaily = 3;

            currentCampaignDefinitionInfo.attemptTicket = newTicket;
            Show(currentCampaignDefinitionInfo);
        }
    }
}
