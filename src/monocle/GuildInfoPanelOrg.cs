/*
 * Fills the guild info panel from the player service: the member count against the rules' maximum,
 * the motto, the access type and the leave button's label, then shows the edit buttons by role.
 * For an owner the label depends on the member count: more than one member gives the reassign
 * label, and one or fewer gives the disband label. Name and privacy buttons follow isOwner; motto
 * and MOTD buttons follow isAdmin.
 */
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class GuildInfoPanelOrg: MonoBehaviour {

		#region Inspector

		[SerializeField] Button changeGuildNameButton;
		[SerializeField] Button changeGuildPrivacyButton;
		[SerializeField] Button changeGuildMottoButton;
		[SerializeField] Button changeGuildMOTDButton;

		[SerializeField] TMPro.TMP_Text guildMembersLabel;
		[SerializeField] TMPro.TMP_Text guildMottoLabel;
		[SerializeField] TMPro.TMP_Text guildMOTDLabel;
		[SerializeField] TMPro.TMP_Text guildPrivacyLabel;
		[SerializeField] TMPro.TMP_Text leaveGuildButtonText;
		#endregion

		#region Public Methods

		public void Show(GuildView parentView, bool isOwner, bool isAdmin)
		{
			this.gameObject.SetActive(true);

			guildMembersLabel.text = parentView.playerService.GetNumPlayersInGuild() + "/" + parentView.guildRulesService.GetMaxGuildMembers() + " Members";

			GuildInfo guildInfo = parentView.playerService.GetPlayerGuildInfo();
			// With no guild info, the motto, MOTD and privacy labels keep whatever text they
			// already had.
			if (guildInfo != null)
			{
				guildMottoLabel.text = guildInfo.motto;
				guildMOTDLabel.text = "<MOTD has been removed, please remove me!>";
				switch (guildInfo.accessType)
				{
				case GuildAccessType.OPEN:
					guildPrivacyLabel.text = "<Open>";
					break;
				case GuildAccessType.BY_REQUEST:
					guildPrivacyLabel.text = "<By Request>";
					break;
				case GuildAccessType.INVITE_ONLY:
				// Any access type not listed above is shown as invite-only.
				default:
					guildPrivacyLabel.text = "<Invite Only>";
					break;
				}
			}

			if (isOwner)
			{
				if (parentView.playerService.GetNumPlayersInGuild() > 1)
				{
					leaveGuildButtonText.text = "Assign New Owner";
				}
				else
				{
					leaveGuildButtonText.text = "Disband Guild";
				}
			}
			else
			{
				leaveGuildButtonText.text = "Leave Guild";
			}

			changeGuildNameButton.gameObject.SetActive(isOwner);
			changeGuildPrivacyButton.gameObject.SetActive(isOwner);
			changeGuildMottoButton.gameObject.SetActive(isAdmin);
			changeGuildMOTDButton.gameObject.SetActive(isAdmin);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		#endregion
	}
}
