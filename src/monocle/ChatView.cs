using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The full chat screen: one message panel for the active channel, channel buttons and a text
    /// input. The mediator owns channel membership and the message backlog; the view reports the
    /// channel picked and the text entered through its events.
    /// </summary>
    public class ChatView : View, IGameComponent<ChatViewParams>, HideableGameComponent
    {
        [SerializeField]
        private GuildChatPanelOrg chatPanel;

        [SerializeField]
        private TMP_InputField messageInput;

        [SerializeField]
        private Button guildChannelButton;

        [SerializeField]
        private Button guildAdminsChannelButton;

        [SerializeField]
        private Button islandChannelButton;

        /// <summary>
        /// Raised with the text the player sends.
        /// </summary>
        public event Action<string> OnMessageEntered;

        /// <summary>
        /// Raised with the UI channel ID ("global", "guildMembers_", "guildAdmins_",
        /// "pvpIsland_") the player picks.
        /// </summary>
        public event Action<string> OnChannelSelected;

        [Inject]
        public ShowPlayerDetailsPopupViewSignal<string> showPlayerDetailsPopupViewSignal { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        public void Init()
        {
            OnPlayerModelUpdated();
        }

        public void Show(ChatViewParams viewParams)
        {
            gameObject.SetActive(true);
            OnPlayerModelUpdated();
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
        /// Guild channels are offered to guild members (the admin one to admins and the owner),
        /// the island channel to players registered for island PvP.
        /// </summary>
        public void OnPlayerModelUpdated()
        {
            if (playerService == null)
            {
                return;
            }

            bool inGuild = playerService.HasGuild();
            bool isAdmin = playerService.IsPlayerGuildAdmin();

            if (guildChannelButton != null)
            {
                guildChannelButton.gameObject.SetActive(inGuild);
            }
            if (guildAdminsChannelButton != null)
            {
                guildAdminsChannelButton.gameObject.SetActive(isAdmin);
            }
            if (islandChannelButton != null)
            {
                islandChannelButton.gameObject.SetActive(playerService.IsPlayerRegisteredForIslandPvP());
            }
        }

        /// <summary>
        /// Clears the message panel and asks for the channel; the mediator replays that channel's
        /// saved messages into the panel.
        /// </summary>
        public void OnChannelButtonClicked(string channelID)
        {
            if (chatPanel != null)
            {
                chatPanel.Show(this);
            }
            if (OnChannelSelected != null)
            {
                OnChannelSelected(channelID);
            }
        }

        /// <summary>
        /// Sends the typed text, if any, and clears the input.
        /// </summary>
        public void OnSendButton()
        {
            if (messageInput == null || string.IsNullOrEmpty(messageInput.text) || messageInput.text.Trim().Length == 0)
            {
                return;
            }
            string message = messageInput.text.Trim();
            messageInput.text = string.Empty;
            if (OnMessageEntered != null)
            {
                OnMessageEntered(message);
            }
        }

        public void AddMessage(string messageID, string sender, string senderID, string message, string channel, DateTime? timestamp)
        {
            if (chatPanel != null)
            {
                chatPanel.AddMessage(messageID, sender, senderID, message, channel, timestamp);
            }
        }

        /// <summary>
        /// Shows a line that is not a player's message (connection state and the like).
        /// </summary>
        public void AddRawMessage(string message, DateTime timestamp)
        {
            if (chatPanel != null)
            {
                chatPanel.AddRawMessage(null, message, timestamp);
            }
        }
    }
}
