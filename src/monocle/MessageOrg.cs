/*
 * Fills one row of the chat feed for a player chat line, a raw text line or a PvP log entry. Each
 * Show method sets the row's labels and records its message id and timestamp. The panel uses the
 * id to drop duplicates and the timestamp to order rows, so a pooled row can be reused for any
 * kind of message. A click on the sender calls onSenderButton with the stored sender id.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// A line item in the chat feed
    /// </summary>
    public class MessageOrg : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text senderText;

        [SerializeField]
        private TMP_Text messageText;

        [SerializeField]
        private TMP_Text timestampText;

        public Action<string> onSenderButton; // Could display details about player in a window
        /// <summary>
        /// GuildChatPanelOrg.SortMessagesByTimeStamp orders rows by this value in ascending order.
        /// </summary>
        public DateTime timeStamp; // for ordering list and filtering pvp log
        private string senderId; // for detail page
        /// <summary>
        /// Public so the panel can remove the old id from its duplicate set when it recycles this
        /// row.
        /// </summary>
        public string messageId;

        /// <summary>
        /// Variant without a timestamp: it hides the timestamp label and leaves timeStamp
        /// unassigned.
        /// </summary>
        public void ShowMessageForChat(string messageID, string sender, string id, string message)
        {
            this.messageId = messageID;
            this.senderId = id;
            // The sender name is passed as the argument to the localized sender template.
            this.senderText.text = LocalizationManager.GetInstance().GetString("kLang_Chat.SenderName", sender);
            this.messageText.text = message;
            this.timestampText.text = string.Empty;
            this.timestampText.enabled = false;
        }

        public void ShowMessageForChat(string messageID, string sender, string id, string message, string channel, DateTime ts)
        {
            this.messageId = messageID;
            this.senderId = id;
            this.senderText.text = LocalizationManager.GetInstance().GetString("kLang_Chat.SenderName", sender);
            this.messageText.text = message;
            this.timeStamp = ts;
            this.timestampText.text = FormatTimestampForChatLog(this.timeStamp);
            this.timestampText.enabled = true;
        }

        /// <summary>
        /// Shows a raw string message, rather than a player chat message
        /// </summary>
        public void ShowRawMessage(string messageID, string message, DateTime? ts)
        {
            this.messageId = messageID;
            // senderText is null-checked here only, so this method also works on a prefab without
            // a sender label.
            if (this.senderText != null)
            {
                this.senderText.text = string.Empty;
            }
            this.messageText.text = message;
            if(ts.HasValue)
            {
                this.timeStamp = ts.Value;
                this.timestampText.text = FormatTimestampForChatLog(this.timeStamp);
            }
            else
            {
                // A missing timestamp becomes DateTime.MaxValue, so the ascending sort places the
                // row after every dated message.
                this.timeStamp = System.DateTime.MaxValue;
                this.timestampText.text = string.Empty;
            }
        }

        /// <summary>
        /// Shows a partial variant of the pvp log
        /// </summary>
        public void ShowMessageForPvpLogEntry(string messageID, PvpActivityLogEntryInfo item)
        {
            this.messageId = messageID;
            this.timeStamp = item.timestamp;
            string messageWithSubject = string.Empty;
            // Stays the localized unknown label when the entry has no subject player.
            string subjectName = LocalizationManager.GetInstance().GetString("kLang_PvP.PvpLogUnknown");
            // Any entry type outside these four cases leaves the message text empty.
            switch(item.type)
            {
                case PvpActivityLogEntryType.DEFEATED_OPPONENT:
                    if(item.subjectPlayer != null)
                        subjectName = item.subjectPlayer.name;
                    // The list gives the template the actor first and the subject second.
                    messageWithSubject = LocalizationManager.GetInstance().GetString("kLang_PvP.PvpLogDefeated", new List<string>() { item.actorPlayer.name, subjectName});
                    break;
                case PvpActivityLogEntryType.REPELLED_ATTACK:
                    if(item.subjectPlayer != null)
                        subjectName = item.subjectPlayer.name;
                    messageWithSubject = LocalizationManager.GetInstance().GetString("kLang_PvP.PvpLogRepelled", new List<string>() { item.actorPlayer.name, subjectName});
                    break;
                case PvpActivityLogEntryType.PROMOTION:
                    // Promotion and join entries name only the actor, so no subject is looked up.
                    messageWithSubject = LocalizationManager.GetInstance().GetString("kLang_PvP.PvpLogPromoted", item.actorPlayer.name);
                    break;
                case PvpActivityLogEntryType.JOINED:
                    messageWithSubject = LocalizationManager.GetInstance().GetString("kLang_PvP.PvpLogJoined", item.actorPlayer.name);
                    break;
            }
            this.messageText.text = messageWithSubject;
            // Unlike FormatTimestampForChatLog, this always uses minute precision, even in debug
            // builds.
            this.timestampText.text = this.timeStamp.ToLocalTime().ToString("MMM d, yyyy @ h:mm tt");
        }

        /// <summary>
        /// Converts to local time before formatting. Debug builds add seconds and fractional
        /// seconds, where FFF drops trailing zeros and drops the fraction entirely when it is zero.
        /// </summary>
        private static string FormatTimestampForChatLog(DateTime timeStamp)
        {
            if (Debug.isDebugBuild)
            {
                return timeStamp.ToLocalTime().ToString("MMM d, yyyy @ h:mm:ss.FFF tt");
            }
            else
            {
                return timeStamp.ToLocalTime().ToString("MMM d, yyyy @ h:mm tt");
            }
        }

        /// <summary>
        /// Meant to be called by the sender button. It does nothing when no handler is set,
        /// otherwise it passes the sender id stored by ShowMessageForChat.
        /// </summary>
        public void OnSenderButton()
        {
            if (this.onSenderButton != null)
            {
                this.onSenderButton(this.senderId);
            }
        }
    }
}
