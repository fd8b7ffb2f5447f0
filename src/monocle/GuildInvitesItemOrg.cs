/*
 * Fills a sent guild invite row with the invitee's name, level and how long ago the invite went
 * out, and passes that player to an uninvite or info callback.
 */
namespace jalvabex.prirovex.monocle {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using jalvabex.prirovex.monocle.server.Requests;
	public class GuildInvitesItemOrg : MonoBehaviour {
		[SerializeField] TMP_Text nameLabel;
		[SerializeField] TMP_Text levelLabel;
		[SerializeField] TMP_Text inviteSentLabel;
		public System.Action<PlayerInfo> onUninviteButtonPressed;
		public System.Action<PlayerInfo> onInfoButtonPressed;
		private PlayerInfo playerInfo;
		public void Populate(GuildInviteInfo gii) {
			if (gii != null) {
				nameLabel.text = gii.invitee.name;
				levelLabel.text = gii.invitee.level.ToString();
				// The nullable dateInvited is read with Value, which throws if it is empty; an
				// invite 2 days 5 hours old shows 2d 5h ago, with minutes dropped.
				var diff = DateTime.UtcNow - gii.dateInvited.Value;
				inviteSentLabel.text = "Invite Sent:\n" + diff.Days + "d " + diff.Hours + "h ago";
				playerInfo = gii.invitee;
			}
		}
		public void OnUninviteButton() {
			if (onUninviteButtonPressed != null)
				onUninviteButtonPressed(playerInfo);
		}
		public void OnInfoButton() {
			if (onInfoButtonPressed != null)
				onInfoButtonPressed(playerInfo);
		}
	}
}
