/*
 * Fills a guild leaderboard row with the guild's name, its member count against a cap, its rank
 * and its points, and keeps the guild ID so the row's button can pass it to a listener.
 */
namespace jalvabex.prirovex.monocle {
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using jalvabex.prirovex.sharedcomponents.core;
	using jalvabex.prirovex.monocle.server.Requests;
	public class GuildLeaderboardItemOrg : MonoBehaviour {
		[SerializeField] TMP_Text guildNameLabel;
		[SerializeField] TMP_Text guildRankLabel;
		[SerializeField] TMP_Text guildPointsLabel;
		[SerializeField] TMP_Text membersLabel;
		public System.Action<string> onButtonPressed;
		string guildID = "";
		public void Populate(GuildsLeaderboardEntryInfo guildEntryInfo, int maxMembers) {
			if (guildEntryInfo != null) {
				guildNameLabel.text = guildEntryInfo.guildName;
				// With 12 members and a cap of 30, the string 12/30 goes into the localized
				// members text as an argument.
				string memberStr = guildEntryInfo.memberCount+"/"+maxMembers;
				membersLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.Members", memberStr);
				guildID = guildEntryInfo.guildID;
				// A rank of zero or below shows a dash instead of a number.
				if (guildEntryInfo.rank > 0) {
					guildRankLabel.text = guildEntryInfo.rank.ToString();
				}
				else {
					guildRankLabel.text = "-";
				}
				guildPointsLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem.GuildPoint") + ": " + (guildEntryInfo.score);
			}
		}
		public void OnItemButton() {
			Debug.Log("GuildLeaderboardItemOrg:OnItemButton guildID:"+guildID);
			if (onButtonPressed != null) {
				onButtonPressed(guildID);
			}
		}
	}
}
