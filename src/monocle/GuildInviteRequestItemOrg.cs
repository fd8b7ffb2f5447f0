/*
 * Fills a guild invite list row with the invitee's name and level, and passes that player to an
 * accept, deny or info callback when the matching button handler runs.
 */
namespace jalvabex.prirovex.monocle {
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using jalvabex.prirovex.monocle.server.Requests;
	public class GuildInviteRequestItemOrg : MonoBehaviour {
		[SerializeField] TMP_Text nameLabel;
		[SerializeField] TMP_Text levelLabel;
		public System.Action<PlayerInfo> onAcceptButtonPressed;
		public System.Action<PlayerInfo> onDenyButtonPressed;
		public System.Action<PlayerInfo> onInfoButtonPressed;
		private PlayerInfo playerInfo;
		/// <summary>
		/// A null invite leaves the labels and the stored player as they were, so the buttons then
		/// send the earlier player, or null if none was ever set.
		/// </summary>
		public void Populate(GuildInviteInfo gii) {
			if (gii != null) {
				nameLabel.text = gii.invitee.name;
				levelLabel.text = gii.invitee.level.ToString();
				playerInfo = gii.invitee;
			}
		}
		public void OnAcceptButton() {
			if (onAcceptButtonPressed != null)
				onAcceptButtonPressed(playerInfo);
		}
		public void OnDenyButton() {
			if (onDenyButtonPressed != null)
				onDenyButtonPressed(playerInfo);
		}
		public void OnInfoButton() {
			if (onInfoButtonPressed != null)
				onInfoButtonPressed(playerInfo);
		}
	}
}
