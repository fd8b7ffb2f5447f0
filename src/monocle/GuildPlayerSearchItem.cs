/*
 * Shows one player's name and level in a search list row and, when its invite button is pressed,
 * passes the row itself to the callback the owner assigned.
 */
using jalvabex.prirovex.monocle.server.Requests;
using System;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class GuildPlayerSearchItem : MonoBehaviour
    {
        [SerializeField] private TMP_Text nameLabel;
        [SerializeField] private TMP_Text levelLabel;

        public Action<GuildPlayerSearchItem> onInviteButtonPressed;
        public PlayerInfo playerInfo;

        public void Populate(PlayerInfo pi)
        {
            // The field is overwritten even with null, but the labels then keep their previous
            // text.
            playerInfo = pi;
            if (playerInfo != null)
            {
                nameLabel.text = playerInfo.name;
                levelLabel.text = playerInfo.level.ToString();
            }
        }

        public void OnInviteButton()
        {
            if (onInviteButtonPressed != null)
                onInviteButtonPressed(this);
        }
    }
}
