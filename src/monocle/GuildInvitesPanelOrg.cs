/*
 * Shows a guild admin's pending join requests and outgoing invitations as one scrollable list, and
 * routes each row's buttons to confirmation popups and then to signals on the parent GuildView.
 * Show copies both lists from the player service's guild info and rebuilds every row. Each
 * confirmed accept, deny or revoke hands over RefreshGuildInformation as its completion callback,
 * which fetches the guild again, stores it and calls Show once more. The parent view stored by
 * Show is used by every later handler, so Show must run before any button or search callback. A
 * search field sends a player-name search to the server and passes the result to the parent view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class GuildInvitesPanelOrg : MonoBehaviour
    {
        // Extra comparer for organizing
        public class InviteTimeSorter : IComparer<GuildInviteInfo>
        {
            /// <summary>
            /// Orders invitations newest first by dateInvited and puts undated ones at the end. The
            /// arguments are swapped in CompareTo, so an invite from day 3 compares before one from
            /// day 1. An invite with no date returns 1 and so sorts after a dated one.
            /// </summary>
            public int Compare(GuildInviteInfo p1, GuildInviteInfo p2)
            {
                if (!p1.dateInvited.HasValue)
                {
                    return 1;
                }
                if (!p2.dateInvited.HasValue)
                {
                    return -1;
                }
                return p2.dateInvited.Value.CompareTo(p1.dateInvited.Value);
            }
        }

        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private GameObject contentParent;
        [SerializeField] private GuildInvitesItemLabelOrg guildInvitesItemLabelPrefab;
        [SerializeField] private GuildInvitesItemOrg guildInvitesItemPrefab;
        [SerializeField] private GuildInviteRequestItemOrg guildInviteRequestItemPrefab;
        [SerializeField] private TMP_InputField searchInputField;

        /// <summary>
        /// Re-entry guard for OnPlayerSearchRequested, set only while that method is running.
        /// </summary>
        bool ignoreInputFieldChanges = false;

        GuildView parentGuildView;
        /// <summary>
        /// Kept in the order the guild info supplies; SortListAndPopulate never sorts this list.
        /// </summary>
        List<GuildInviteInfo> sortedGuildRequestsList = new List<GuildInviteInfo>();
        /// <summary>
        /// Sorted by InviteTimeSorter on every rebuild.
        /// </summary>
        List<GuildInviteInfo> sortedGuildInviteInfoList = new List<GuildInviteInfo>();

        // Exposed Methods
        public void Show(GuildView parentView)
        {
            gameObject.SetActive(true);

            parentGuildView = parentView;
            GuildInfo playerGuild = parentView.playerService.GetPlayerGuildInfo();
            // New lists are built here so the in-place sort below leaves the guild info's own
            // collections in their order.
            sortedGuildInviteInfoList = new List<GuildInviteInfo>(playerGuild.invitations);
            sortedGuildRequestsList = new List<GuildInviteInfo>(playerGuild.requests);
            SortListAndPopulate();
        }

        public void RefreshGuildInformation()
        {
            // The sync popup is raised before the request and lowered in both the success and the
            // error callbacks, so a reply of either kind closes it.
            parentGuildView.showServerSyncPopupSignal.Dispatch(true);
            parentGuildView.serverService.GetServerManager().GetCurrentGuild((GetGuildResponse response) => {
        
                parentGuildView.showServerSyncPopupSignal.Dispatch(false);
                parentGuildView.playerService.UpdateGuildInfo(response.guild);
                // Checked after UpdateGuildInfo, so it reflects the guild just fetched rather than
                // the earlier cached one.
                if (parentGuildView.playerService.IsPlayerGuildAdmin())
                {
                    Show(parentGuildView);
                }
                else
                {
                    // If we are no longer the guild admin we cant see this panel
                    parentGuildView.Show(null);
                }
            
            }, (string httpError, ErrorResponse errorResponse) => {
                // On failure only the popup is closed; the panel keeps the rows it already had.
                parentGuildView.showServerSyncPopupSignal.Dispatch(false);
            });
        }

        void SortListAndPopulate()
        {
            sortedGuildInviteInfoList.Sort(new InviteTimeSorter());

            // Remove previous instantiations
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                // Unity defers Destroy to the end of the frame, so childCount stays fixed during
                // this loop and every old row is removed.
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }

            // Invite Request List
            if (sortedGuildRequestsList.Count > 0)
            {
                GuildInvitesItemLabelOrg requestLabel = Instantiate(guildInvitesItemLabelPrefab, contentParent.transform);
                requestLabel.transform.localScale = Vector3.one;
                requestLabel.Populate(LocalizationManager.GetInstance().GetString("kLang_Guild.Requests"));
                for (int i = 0; i < sortedGuildRequestsList.Count; i++)
                {
                    GuildInviteInfo guildInfo = sortedGuildRequestsList[i];
                    GuildInviteRequestItemOrg item = Instantiate(guildInviteRequestItemPrefab, contentParent.transform);
                    item.transform.localScale = Vector3.one;
                    item.Populate(guildInfo);
                    item.onAcceptButtonPressed = OnAcceptInviteRequestSelected;
                    item.onDenyButtonPressed = OnDenyInviteRequestSelected;
                    item.onInfoButtonPressed = OnInfoSelected;
                }
            }

            // Invite List
            if (sortedGuildInviteInfoList.Count > 0)
            {
                GuildInvitesItemLabelOrg inviteLabel = Instantiate(guildInvitesItemLabelPrefab, contentParent.transform);
                inviteLabel.transform.localScale = Vector3.one;
                inviteLabel.Populate(LocalizationManager.GetInstance().GetString("kLang_Guild.Invites"));  
                for (int i = 0; i < sortedGuildInviteInfoList.Count; i++)
                {
                    GuildInviteInfo guildInfo = sortedGuildInviteInfoList[i];
                    // Invite rows are created unparented and then attached with SetParent. Their
                    // localScale is reset to one afterwards so the change of parent leaves them at
                    // normal size.
                    GuildInvitesItemOrg item = Instantiate(guildInvitesItemPrefab);
                    item.transform.SetParent(contentParent.transform);
                    item.transform.localScale = Vector3.one;
                    item.Populate(guildInfo);
                    item.onUninviteButtonPressed = OnUnInviteSelected;
                    item.onInfoButtonPressed = OnInfoSelected;
                }
            }
            // Scrolls back to the top after each rebuild, since 1 is the top of ScrollRect's
            // normalized vertical range.
            scrollRect.verticalNormalizedPosition = 1;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens a two-choice confirmation with the player's name in the localized body. Only the
        /// second option gets a callback here, and it approves the request.
        /// </summary>
        public void OnAcceptInviteRequestSelected(PlayerInfo player)
        {
            Debug.Log("OnAcceptInviteRequestSelected:" + player.name);
            Panel2ChoiceInfo popupInfo = new Panel2ChoiceInfo();
            popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.SendInviteTitle");
            popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.SendInviteBody", new List<string>() {player.name});
            popupInfo.option2ButtonCallback = () => OnApproveJoinRequest(player);
            popupInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
            parentGuildView.showPopup2Signal.Dispatch(popupInfo);
        }

        /// <summary>
        /// Same two-choice flow as accepting, but the confirm option denies the join request.
        /// </summary>
        public void OnDenyInviteRequestSelected(PlayerInfo player)
        {
            Debug.Log("OnDenyInviteRequestSelected:" + player.name);
            Panel2ChoiceInfo popupInfo = new Panel2ChoiceInfo();
            popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.DenyRequestTitle");
            popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.DenyRequestBody", new List<string>() {player.name});
            popupInfo.option2ButtonCallback = () => OnDenyInviteRequest(player);
            popupInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
            parentGuildView.showPopup2Signal.Dispatch(popupInfo);
        }

        /// <summary>
        /// Same two-choice flow, with the confirm option revoking an invitation already sent.
        /// </summary>
        public void OnUnInviteSelected(PlayerInfo player)
        {
            Debug.Log("OnUnInviteSelected:" + player.name);
            Panel2ChoiceInfo popupInfo = new Panel2ChoiceInfo();
            popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.RevokeTitle");
            popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.RevokeBody", new List<string>() { player.name });
            popupInfo.option2ButtonCallback = () => OnUnInvitePlayer(player);
            popupInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
            parentGuildView.showPopup2Signal.Dispatch(popupInfo);
        }

        /// <summary>
        /// Runs only after confirmation. RefreshGuildInformation is passed as the success callback,
        /// so a successful approval refetches the guild and rebuilds this panel.
        /// </summary>
        public void OnApproveJoinRequest(PlayerInfo player)
        {
            ApproveJoinRequestParams logicParams = new ApproveJoinRequestParams();
            logicParams.playerInfo = player;
            logicParams.successCallback = RefreshGuildInformation;
            parentGuildView.approveJoinRequestSignal.Dispatch(logicParams);
        }

        public void OnDenyInviteRequest(PlayerInfo player)
        {
            DenyJoinRequestParams logicParams = new DenyJoinRequestParams();
            logicParams.playerInfo = player;
            logicParams.successCallback = RefreshGuildInformation;
            parentGuildView.denyJoinRequestSignal.Dispatch(logicParams);
        }

        public void OnUnInvitePlayer(PlayerInfo player)
        {
            RevokeGuildInviteParams logicParams = new RevokeGuildInviteParams();
            logicParams.playerInfo = player;
            // The revoke params take the refresh through a field named callback rather than
            // successCallback.
            logicParams.callback = RefreshGuildInformation;
            parentGuildView.revokeGuildInviteSignal.Dispatch(logicParams);
        }

        public void OnInfoSelected(PlayerInfo player)
        {
            Debug.Log("OnInfoSelected:" + player.name);
            parentGuildView.showPlayerDetailsPopupViewSignal.Dispatch(player);
        }

        public void OnPlayerSearchRequested()
        {
            // Returns at once if a call is already running, for example when clearing the field
            // below raises an input event wired back to this method.
            if (ignoreInputFieldChanges)
            {
                return;
            }

            ignoreInputFieldChanges = true;

            string playerName = searchInputField.text;
            // Null or empty text shows an error popup instead of calling the server.
            // Whitespace-only text is not caught here and is sent as a name.
            if (playerName == null || playerName == string.Empty)
            {
                Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
                popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                popupInfo.descriptionText = "Not valid search string";
                parentGuildView.showPopup1Signal.Dispatch(popupInfo);
            }
            else
            {
                parentGuildView.showServerSyncPopupSignal.Dispatch(true);
                // The name and the 0 are passed unchanged to SearchForPlayersByName.
                // RefreshGuildInformation goes to the search panel so actions taken there can
                // rebuild this one.
                parentGuildView.serverService.GetServerManager().SearchForPlayersByName(playerName, 0, (PlayerSearchResponse response) => {
                    parentGuildView.showServerSyncPopupSignal.Dispatch(false);
                    parentGuildView.ShowPlayerSearchPanel(response, RefreshGuildInformation);
                }, (string httpError, ErrorResponse errorResponse) => {
                    parentGuildView.showServerSyncPopupSignal.Dispatch(false);
                    Debug.LogError(httpError);
                });
            }

            // Cleared right away, before any server reply, while the guard is still set.
            searchInputField.text = string.Empty;

            ignoreInputFieldChanges = false;
        }
    }
}
