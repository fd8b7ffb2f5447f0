/*
 * Fills a list of guild-member leaderboard entries from a server request for the player's guild
 * and shows or hides the panel. Show clears the old rows at once, but the panel is activated and
 * filled only when the response arrives. An error response is logged and leaves the panel as it
 * was.
 */
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class GuildLeaderboardPanelOrg : MonoBehaviour
    {
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private GameObject contentParent;
        [SerializeField] private GuildMemberLeaderboardItemOrg guildLeaderboardItemPrefab;

        // Exposed Methods
        public void Show(GuildView parentView)
        {
            // Remove previous instantiations
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                // Unity defers Destroy to the end of the frame, so childCount stays fixed during
                // this loop.
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }

            GuildInfo playerGuild = parentView.playerService.GetPlayerGuildInfo();
            // Asynchronous: rows are built only inside the success callback, in the order of
            // topEntries.
            parentView.serverService.GetServerManager().GetGuildMembersLeaderboard(playerGuild.id, (GetGuildMemberLeaderboardResponse membersLbResp) =>
            {
                gameObject.SetActive(true);
                
                for (int i = 0; i < membersLbResp.topEntries.Count; i++)
                {
                    GuildMemberLeaderboardEntryInfo guildInfo = membersLbResp.topEntries[i];
                    GuildMemberLeaderboardItemOrg item = Instantiate(guildLeaderboardItemPrefab);
                    item.transform.SetParent(contentParent.transform);
                    item.transform.localScale = Vector3.one;
                    // Each row receives the parent view together with its entry.
                    item.Populate(parentView, guildInfo);
                }
            }, (string httpError, ErrorResponse errorResponse) =>
            {
                Debug.LogError(httpError + errorResponse.err);
            });
            // Runs as soon as the request is sent, before the new rows exist.
            scrollRect.verticalNormalizedPosition = 1;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        // Callbacks
        public void OnCancelButton()
        {
            Hide();
        }
    }

}
