/*
 * Shows the guilds a player can join, fetching them from the server no more than about once a
 * minute and building one selectable row per guild. Show clears the old rows, records the request
 * time, raises the sync popup and asks the server for available guilds. The success callback
 * passes the guilds and the leaderboard entries to PopulateGuildsList. Rows are also kept in
 * guildSelectItemsList so GetFirstJoinButton can return the first row's join button.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class JoinGuildPanelOrg : MonoBehaviour
    {
        private GuildView parentGuildView;

        [SerializeField]
        private GameObject contentParent;

        [SerializeField]
        private GuildSelectItemOrg guildSelectItemPrefab;

        [SerializeField]
        private ScrollRect scrollRect;

        /// <summary>
        /// Mirrors the rows under contentParent in server order, so that index 0 is the first row
        /// of the current list.
        /// </summary>
        private List<GuildSelectItemOrg> guildSelectItemsList = new List<GuildSelectItemOrg>();

        /// <summary>
        /// Holds the time the last fetch was sent, or null until the first Show, and drives the
        /// one-minute cache.
        /// </summary>
        private DateTime? lastServerRequest;

        public void Show(GuildView parentView)
        {
            parentGuildView = parentView;
            gameObject.SetActive(true);

            // For example, a fetch sent at 10:00:00 and a Show at 10:00:40 gives 0.67 minutes, so
            // the old rows stay; a Show at 10:01:05 gives 1.08 minutes and refetches.
            if (lastServerRequest != null && (parentGuildView.timeService.s.time - lastServerRequest.Value).TotalMinutes < 1)
            {
                //we already have guild info from last request and atleast a minute hasnt passed, dont make a new request
                return;
            }
            //clear guilds from last request
            guildSelectItemsList.Clear();
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount does not shrink
                // during the loop and indexing by i reaches every child.
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }
			
            // The time is stamped before the call, so the one-minute window counts from when the
            // request was sent, whatever its outcome.
            lastServerRequest = parentGuildView.timeService.s.time;
            parentGuildView.showServerSyncPopupSignal.Dispatch(true);
            parentGuildView.serverService.GetServerManager().GetAvailableGuilds((response) =>
            {
                parentGuildView.showServerSyncPopupSignal.Dispatch(false);
                PopulateGuildsList(response.availableGuilds, response.guildLeaderboardEntries);
            },
            (string httpError, ErrorResponse errorResponse) =>
            {
                // On error the popup closes and the list stays empty, because the rows were
                // already cleared.
                parentGuildView.showServerSyncPopupSignal.Dispatch(false); ;
            });
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void PopulateGuildsList(List<GuildInfo> guildsList, List<GuildsLeaderboardEntryInfo> guildRankings)
        {
            for (int i = 0; i < guildsList.Count; i++)
            {
                // A rank of -1 marks a guild with no matching leaderboard entry; if IDs repeat,
                // the first match wins.
                long rank = -1;
                GuildInfo info = guildsList[i];
                foreach (GuildsLeaderboardEntryInfo entry in guildRankings)
				{
                    if (entry.guildID.Equals(info.id))
					{
                        rank = entry.rank;
                        break;
					}
				}
                GuildSelectItemOrg newGuildItem = Instantiate(guildSelectItemPrefab);
                newGuildItem.Populate(info, rank, parentGuildView.guildRulesService.GetMaxGuildMembers());
                newGuildItem.transform.SetParent(contentParent.transform);
                // SetParent keeps world scale by default, which can change localScale, so it is
                // reset to one to make rows match the layout.
                newGuildItem.transform.localScale = Vector3.one;
                newGuildItem.onButtonPressedGuildJoin = parentGuildView.OnGuildJoinSelected;
                newGuildItem.onButtonPressedGuildInfo = parentGuildView.OnGuildInfoSelected;
                guildSelectItemsList.Add(newGuildItem);
            }
            scrollRect.verticalNormalizedPosition = 1; //scroll back to top when array changes for search
            // The trigger fires after every population, including a refetch.
            parentGuildView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.GuildViewEnteredNoGuild);
        }

        public RectTransform GetFirstJoinButton()
        {
            if(guildSelectItemsList.Count > 0)
			{
                return guildSelectItemsList[0].GetJoinButton();
			}
            // Returns null when there are no rows, for example before the fetch returns or when
            // the server sent no guilds.
            return null;
        }
    }
}
