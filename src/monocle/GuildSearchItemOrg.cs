/*
 * Shows a player's name and level in a guild search row and offers two callbacks: invite, which
 * receives the row, and info, which receives the stored player data.
 */
using UnityEngine;
using TMPro;
using System;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class GuildSearchItemOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text nameLabel;
        [SerializeField] private TMP_Text levelLabel;

        public Action<PlayerInfo> onInfoButtonPressed;
        public Action<GuildSearchItemOrg> onInviteButtonPressed;
        public PlayerInfo playerInfo { get; private set; }

        public void Populate(PlayerInfo player)
        {
            // A null player leaves the labels and the stored playerInfo unchanged, so a reused row
            // keeps showing its previous player.
            if (player != null)
            {
                nameLabel.text = player.name;
                levelLabel.text = player.level.ToString();
                playerInfo = player;
            }
        }

        public void OnInviteButton()
        {
            if (onInviteButtonPressed != null)
                onInviteButtonPressed(this);
        }

        public void OnInfoButton()
        {
            // If Populate never received a non-null player, the callback is invoked with null.
            if (onInfoButtonPressed != null)
                onInfoButtonPressed(playerInfo);
        }
    }
}
