/*
 * Inbox composer for the admin tool. Show records the recipients, sets the header and resets the
 * duration to 72 hours and the attachments to none. OnAddInventory collects attachments through
 * the inventory picker. OnSend posts the message to the listed players, or as a global message
 * when the list is empty, and Hide resets the form and closes the screen.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_InboxOrg : MonoBehaviour
    {
        private const int DEFAULT_DURATION_HOURS = 72;

        [SerializeField] private TMP_Text headerText;
        [SerializeField] private TMP_InputField title;
        [SerializeField] private TMP_InputField sender;
        [SerializeField] private TMP_InputField input;
        [SerializeField] private TMP_InputField duration;
        [SerializeField] private TMP_Text attachmentText;
        [SerializeField] private AT_InventoryPickerOrg inventoryPicker;
        [SerializeField] private AT_MainView view;
        [SerializeField] private GameObject dangerZone;
        [SerializeField] private AT_Screen screen;

        public IEnumerable<AdminPlayerInfo> players;
        /// <summary>
        /// Attachment quantities keyed by the value that the main view's locToCurrency map gives
        /// for each picked key; entries at zero or below are removed after each pick.
        /// </summary>
        public Dictionary<string, int> attachments = new Dictionary<string, int>();

        public void Show(IEnumerable<AdminPlayerInfo> players)
        {
            this.players = players;

            // An empty recipient set means a global message, which also turns on the danger zone
            // below.
            if(this.players.Count() == 1)
            {
                this.headerText.text = "To: " + this.players.First().name;
            }
            else if(this.players.Any())
            {
                this.headerText.text = "Sending to " + this.players.Count() + " players.";
            }
            else
            {
                this.headerText.text = "Global Message!!!";
            }

            this.gameObject.SetActive(true);
            this.screen.Activate();
            this.dangerZone.SetActive(!this.players.Any());
            this.attachments.Clear();
            this.duration.text = DEFAULT_DURATION_HOURS.ToString();
            BuildHeaderText();
        }

        public void Hide()
        {
            this.headerText.text = "To:";
            this.input.text = string.Empty;
            this.attachmentText.text = string.Empty;
            this.players = null;
            this.attachments.Clear();
            this.screen.DeActivate();
            this.gameObject.SetActive(false);
        }

        public void OnAddInventory()
        {
            Dictionary<string, string> choices = this.view.locToCurrency;
            List<string> choicesList = choices.Keys.ToList();
            choicesList.Sort();

            this.inventoryPicker.Show(choicesList, picked => {
                // The picker returns the display key, which is mapped through locToCurrency. A
                // repeat pick overwrites the earlier quantity instead of adding to it: picking the
                // same key with 5 and then with 2 leaves 2.
                picked.ToList().ForEach(kvp => this.attachments[choices[kvp.Key]] = kvp.Value);

                // Keys are copied to a list first so entries can be removed during the loop, so a
                // pick with a quantity of 0 or less removes that attachment.
                this.attachments.Keys.ToList().ForEach(k =>
                {
                    if (this.attachments[k] <= 0)
                    {
                        this.attachments.Remove(k);
                    }
                });

                // Each attachment is shown on its own line as [key,quantity].
                var attone = string.Join("\n", this.attachments.ToList().Select(kvp => "[" + kvp.Key + "," + kvp.Value + "]").ToArray());
                this.attachmentText.text = attone;
            });
        }

        public void OnSend()
        {
            int durationHours = DEFAULT_DURATION_HOURS;
            int.TryParse(duration.text, out durationHours);

            System.Action proceedToSend = () =>
            {
                // Recipient IDs go out with the global flag set when the list is empty. On success
                // the main view shows the returned players, on error the failure is logged, and
                // both paths tell the view the request finished.
                view.server.GetServerManager().AdminSendInboxItem(this.players.Select(p => p.id).ToList(), input.text, title.text, sender.text, !this.players.Any(), durationHours, this.attachments, (AdminPlayerSearchResponse response) =>
                {
                    view.OnServerFinished(null, null);
                    view.UpdatePlayersDisplayed(response.results, false);
                }, (string httpError, ErrorResponse errResp) => {
                    view.OnServerFinished(null, null);
                    Debug.LogErrorFormat(gameObject, $"Http Error: {httpError}, ErrResp: {(errResp == null ? "<none>" : errResp.err)}");
                });

                // The recipient IDs and the global flag are evaluated as call arguments before
                // Hide sets players to null, and Hide closes the form without waiting for the
                // response.
                Hide();
            };

            // A global send is handed to the main view's second warning as its confirm action,
            // with the message and attachment lines shown, while a targeted send runs at once.
            if (!this.players.Any())
            {
                string warningText = "Sending a GLOBAL inbox item!\n\nContents:\n";
                warningText += input.text;
                if(this.attachments != null && this.attachments.Any())
                {
                    warningText += this.attachmentText.text;
                }

                view.secondWarning.Present(warningText, proceedToSend);
            }
            else
            {
                proceedToSend();
            }
        }

        private string BuildHeaderText()
        {
            if (!this.players.Any())
            {
                headerText.text = "Global Message";
            }

            if (this.players.Count() == 1)
            {
                var p = this.players.First();
                return $"{p.name}\nID: {p.id}\nFC: {p.friendCode}";
            }

            var retBuilder = "";
            retBuilder += this.players.Count();
            retBuilder += " players being included in mailing.\n";
            retBuilder += "TODO - Display listing of players";

            return retBuilder;
        }
    }
}
