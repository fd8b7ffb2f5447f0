/*
 * Displays one guild in a selection list: name, leaderboard rank, motto, member count against
 * capacity, and a join button whose text depends on the guild's access type. Populate stores the
 * guild. The join and info handlers forward it to the owner's callbacks only after a guild has
 * been stored, so taps before a non-null Populate do nothing. GetJoinButton exposes the join
 * button's RectTransform to callers that need its position or layout.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using System;
using UnityEngine;
using TMPro;

namespace jalvabex.prirovex.monocle
{
    public class GuildSelectItemOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text guildNameLabel;
        [SerializeField] private TMP_Text guildRankLabel;
        [SerializeField] private TMP_Text guildMottoLabel;
        [SerializeField] private TMP_Text membersLabel;
        [SerializeField] private RectTransform joinButtonRectTransform;
        [SerializeField] private TMP_Text joinButtonLabel;

        public Action<GuildInfo> onButtonPressedGuildJoin;
        public Action<GuildInfo> onButtonPressedGuildInfo;

        private GuildInfo guildInfo;

        public void Populate(GuildInfo guild, long guildRank, int maxMembers)
        {
            if (guild != null)
            {
                guildNameLabel.text = guild.name;
                guildInfo = guild;
				
				string rankStr = "-";
				// A rank of zero or below is shown as "-" instead of a number.
				if (guildRank > 0)
					rankStr = guildRank.ToString();
                guildRankLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.RankWithValue", new System.Collections.Generic.List<string>(new string[] {rankStr}));
                guildMottoLabel.text = guild.motto;

                // Example: 12 members with a maximum of 30 gives "12/30", which is inserted into
                // the localized members string.
                string members = guild.memberCount + "/" + maxMembers;
                membersLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.Members", members);

                // Any access type outside these three cases leaves the button label with whatever
                // text it already had.
                switch (guildInfo.accessType)
                {
                    case GuildAccessType.OPEN:
                        joinButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.JoinOpenGuild");
                        break;
                    case GuildAccessType.BY_REQUEST:
                        joinButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.ByRequest");
                        break;
                    case GuildAccessType.INVITE_ONLY:
                        joinButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.InviteOnly");
                        break;
                }
            }
        }

        public RectTransform GetJoinButton()
        {
            return joinButtonRectTransform;
        }

        public void OnItemButton()
        {
            if (guildInfo != null && onButtonPressedGuildJoin != null)
                onButtonPressedGuildJoin(guildInfo);
        }

        public void OnInfoButton()
        {
            if (guildInfo != null && onButtonPressedGuildInfo != null)
                onButtonPressedGuildInfo(guildInfo);
        }
    }
}
