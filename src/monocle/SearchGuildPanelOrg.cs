/*
 * Lets the player search guilds by name and lists the results as selectable rows. Show clears
 * earlier rows and hides the no-results text. OnSearchButton repeats that clearing, raises the
 * sync popup and sends the input text to the server. Its callbacks then either fill in rows or
 * show the no-results text, and both close the popup. Unlike the join panel, this panel keeps no
 * list of rows and caches nothing between searches.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class SearchGuildPanelOrg : MonoBehaviour
    {
        /// <summary>
        /// Set by Show and read by OnSearchButton and PopulateGuildsList, so Show must run first.
        /// </summary>
        private GuildView parentGuildView;

        [SerializeField]
        private GameObject contentParent;

        [SerializeField]
        private GuildSelectItemOrg guildSelectItemPrefab;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private TMP_InputField searchInputField;

        [SerializeField]
        private TMP_Text noSearchResultsText;

        public void Show(GuildView parentView)
        {
            parentGuildView = parentView;
            gameObject.SetActive(true);
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so the child count stays fixed
                // while the loop runs.
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }
            noSearchResultsText.gameObject.SetActive(false);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnSearchButton()
        {
            // Null or empty text sends no request; Show here only clears the results and hides the
            // no-results text.
            if(string.IsNullOrEmpty(searchInputField.text))
            {
                //if search string is empty, return back to joining guilds
                Show(parentGuildView);
                return;
            }
            //clear guilds list
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }
            // Hidden before the request so that an earlier empty result does not linger while the
            // server answers.
            noSearchResultsText.gameObject.SetActive(false);

            parentGuildView.showServerSyncPopupSignal.Dispatch(true);

            parentGuildView.serverService.GetServerManager().SearchForGuildsByName(searchInputField.text, 0,
                (response) =>
                {
                    // An empty list shows the no-results text instead of rows.
                    if (response.availableGuilds.Count > 0)
					{
                        PopulateGuildsList(response.availableGuilds, response.guildLeaderboardEntries);
                    }
                    else
					{
                        noSearchResultsText.gameObject.SetActive(true);
                    }
                    parentGuildView.showServerSyncPopupSignal.Dispatch(false);
                },
                (string httpError, ErrorResponse errorResponse) =>
                {
                    // A failed request is shown the same way as an empty result.
                    noSearchResultsText.gameObject.SetActive(true);
                    parentGuildView.showServerSyncPopupSignal.Dispatch(false);
                });
        }

        public void PopulateGuildsList(List<GuildInfo> guildsList, List<GuildsLeaderboardEntryInfo> guildRankings)
        {
            // Each rank comes from a linear scan of guildRankings, so the work grows with the
            // number of guilds times the number of entries.
            for (int i = 0; i < guildsList.Count; i++)
            {
                // A rank of -1 marks a guild with no leaderboard entry.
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
                // Reset after SetParent, which keeps world scale and so can change localScale.
                newGuildItem.transform.localScale = Vector3.one;
                newGuildItem.onButtonPressedGuildJoin = parentGuildView.OnGuildJoinSelected;
                newGuildItem.onButtonPressedGuildInfo = parentGuildView.OnGuildInfoSelected;
            }
            scrollRect.verticalNormalizedPosition = 1; //scroll back to top when array changes for search
        }
    }
}
