using jalvabex.prirovex.monocle.server.chat.protocol;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The strip shown at the top of some screens with the latest chat message and the latest PvP
    /// log entry; tapping it opens the chat view.
    /// </summary>
    public class ChatBarView : View, IGameComponent<ChatBarViewParams>, HideableGameComponent
    {
        [SerializeField]
        private MessageOrg lastChatMessageOrg;

        [SerializeField]
        private MessageOrg lastPvpLogOrg;

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public ShowChatViewSignal<ChatViewParams> showChatViewSignal { get; set; }

        /// <summary>
        /// Called with no parameters (or null) to show the bar; parameters with isVisible false
        /// hide it.
        /// </summary>
        public void Show(ChatBarViewParams viewParams = null)
        {
            gameObject.SetActive(viewParams == null || viewParams.isVisible);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool OnNavBackButtonTriggered()
        {
            Hide();
            return true;
        }

        /// <summary>
        /// Shows the message if it is a player's chat line; control lines (ACK, ERR) are skipped.
        /// </summary>
        public void OnChatMessageReceived(ChatServerMessage message)
        {
            if (message == null || message.channel == "ACK" || message.channel == "ERR"
                || message.senderName == null || message.message == null)
            {
                return;
            }
            if (lastChatMessageOrg != null)
            {
                lastChatMessageOrg.ShowMessageForChat(message.id, message.senderName, message.senderPlayerID, message.message);
            }
        }

        public void Update()
        {
            playerService.RefreshPvpActivityLog();
        }

        public void OnPvpLogUpdated()
        {
            PvpActivityLogEntryInfo entry = playerService.GetLastPvpLogEntry();
            if (entry != null && lastPvpLogOrg != null)
            {
                lastPvpLogOrg.ShowMessageForPvpLogEntry(null, entry);
            }
        }

        public void OnChatBarButton()
        {
            showChatViewSignal.Dispatch(new ChatViewParams());
        }
    }
}
