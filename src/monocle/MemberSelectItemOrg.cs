/*
 * Shows one player's name and level in a selectable row and, when its select button is pressed,
 * passes that player to whatever handler is set in onSelectButtonPressed.
 */
using System;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class MemberSelectItemOrg : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TMP_Text nameLabel;

        [SerializeField]
        private TMPro.TMP_Text levelLabel;

        public Action<jalvabex.prirovex.monocle.server.Requests.PlayerInfo> onSelectButtonPressed;

        private jalvabex.prirovex.monocle.server.Requests.PlayerInfo playerInfo;

        /// <summary>
        /// A null player leaves the labels and the stored player unchanged, so selecting still
        /// reports the previous player, or null if none was ever set.
        /// </summary>
        public void Populate(jalvabex.prirovex.monocle.server.Requests.PlayerInfo player)
        {
            if (player != null)
            {
                nameLabel.text = player.name;
                levelLabel.text = player.level.ToString();
                playerInfo = player;
            }
        }

        public void OnSelectButton()
        {
            if (onSelectButtonPressed != null)
            {
                onSelectButtonPressed(playerInfo);
            }
        }
    }
}
