/*
 * Shows the local player's guild as a scrollable list of members with their leaderboard entries,
 * plus a header with the player's own name, level, points and last PvP characters. Show resets the
 * panel and calls RefreshGuildMembersLeaderboard, whose server response fills currentGuildInfo and
 * currentTopEntries before PopulateMembersPanel and PopulatePlayerDetails read them. Member rows
 * call back into the promote, demote, kick, info and new-owner handlers, which open confirmation
 * popups and dispatch request signals on the parent GuildView. Each success callback reloads the
 * list from the server, so the panel is redrawn from fresh data rather than edited in place.
 */
namespace jalvabex.prirovex.monocle
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using jalvabex.prirovex.monocle.server;
    using jalvabex.prirovex.monocle.server.Requests;
    using TMPro;
    using Vectrosity;
    using jalvabex.prirovex.sharedcomponents.core;
    using jalvabex.prirovex.sharedcomponents.popupmanager;

    /// <summary>
    /// Most state here comes from the server response, so PopulateMembersPanel,
    /// PopulatePlayerDetails and the ownership-change list depend on currentGuildInfo and
    /// currentTopEntries having been set by a successful refresh.
    /// </summary>
    public class GuildMembersPanelOrg : MonoBehaviour
    {
        #region Internal Object Data
        /// <summary>
        /// Pairs a guild member with their leaderboard entry; leaderboardEntry stays null when the
        /// member is not among the returned top entries.
        /// </summary>
        private class PlayerInfoAndLeaderboardEntry
        {
            public PlayerInfo playerInfo;
            public GuildMemberLeaderboardEntryInfo leaderboardEntry;
        };
        #endregion

        #region References
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private GameObject contentParent;
        [SerializeField]
        private GuildMemberItemOrg memberItemOrgPrefab;
        [SerializeField]
        private Button leaveOrDisbandButton;
        [SerializeField]
        private TMP_Text leaveOrDisbandButtonText;
        [SerializeField]
        private GameObject membersPanel;
        [SerializeField]
        private TMP_Text playerNameLabel;
        [SerializeField]
        private TMP_Text playerLevelLabel;
        [SerializeField]
        private CharacterCarouselItem[] playerCharacterOrgs;
        #endregion

        #region Local Data
        /// <summary>
        /// Supplies the services, signals and role checks used throughout, and is set only in Show,
        /// so Show must run before any other public method.
        /// </summary>
        private GuildView parentGuildView;
        /// <summary>
        /// Set from the server response's guild, not from the player service, so it can differ from
        /// the guild info the action methods read.
        /// </summary>
        private GuildInfo currentGuildInfo;
        private List<GuildMemberLeaderboardEntryInfo> currentTopEntries;
        /// <summary>
        /// Keyed by player id so a player listed in more than one of the owner, admins and members
        /// lists gets only one row; cleared before every rebuild.
        /// </summary>
        private Dictionary<string, PlayerInfoAndLeaderboardEntry> playerEntryData = new Dictionary<string, PlayerInfoAndLeaderboardEntry>();
        #endregion

        #region Events

        /// <summary>
        /// The leave/disband button and the members panel start hidden, and are shown again only
        /// once the refresh response arrives.
        /// </summary>
        public void Show(GuildView parentView)
        {
            leaveOrDisbandButton.gameObject.SetActive(false);
            this.gameObject.SetActive(true);

            parentGuildView = parentView;

            membersPanel.SetActive(false);

            // Hides every character slot so stale characters from a previous show never appear
            // while the request is in flight.
            for (int i = 0; i < playerCharacterOrgs.Length; ++i)
            {
                playerCharacterOrgs[i].gameObject.SetActive(false);
            }
            
            RefreshGuildMembersLeaderboard();
        }

        public void RefreshGuildMembersLeaderboard()
        {
            // Raises the server sync signal with true; every branch below, including the error
            // callback, raises it again with false.
            parentGuildView.showServerSyncPopupSignal.Dispatch(true);
            // Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
            // during this loop and the index walks over every existing row.
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }

            // Without a guild no request is made, and the panels and button stay as Show left
            // them.
            if (parentGuildView != null && parentGuildView.playerService.HasGuild())
            {
                // This local shadows the field; only its id is used, to ask for the leaderboard,
                // and the field is assigned later from the response.
                GuildInfo currentGuildInfo = parentGuildView.playerService.GetPlayerGuildInfo();

                parentGuildView.serverService.GetServerManager().GetGuildMembersLeaderboard(currentGuildInfo.id, (response) =>
                {
                    parentGuildView.showServerSyncPopupSignal.Dispatch(false);

                    membersPanel.SetActive(true);

                    this.currentGuildInfo = response.guild;
                    // Copies topEntries into a new list, so later lookups read this list rather
                    // than the response object.
                    currentTopEntries = new List<GuildMemberLeaderboardEntryInfo>(response.topEntries);

                    // The member list is built before the header, and both read the guild and
                    // entries just stored.
                    PopulateMembersPanel();
                    PopulatePlayerDetails();
                    
                },
                (httpError, errorResponse) =>
                {
                    // On a failed request only the sync signal is cleared; the members panel stays
                    // hidden and the old data is kept.
                    parentGuildView.showServerSyncPopupSignal.Dispatch(false);
                });
            }
            else
            {
                parentGuildView.showServerSyncPopupSignal.Dispatch(false);
            }
        }


        /// <summary>
        /// Fills the header for the local player and chooses the leave/disband button text from
        /// their role and the guild size.
        /// </summary>
        public void PopulatePlayerDetails()
        {
            playerNameLabel.text = parentGuildView.playerService.GetPlayerName();

            // Stays 0 when the player is not found in currentTopEntries, so the label then shows
            // zero points.
            long playerScore = 0;
            for (int j = 0; j < currentTopEntries.Count; j++)
            {
                if (currentTopEntries[j].playerInfo.id.Equals(parentGuildView.playerService.GetPlayerID()))
                {
                    playerScore = currentTopEntries[j].score;
                    break;
                }
            }
            // Both strings are localized with one substituted value each and joined by a newline,
            // giving the level on the first line and the points on the second.
            playerLevelLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.Level", new List<string>{ parentGuildView.playerService.GetPlayerLevel().ToString() }) + "\n" + 
                LocalizationManager.GetInstance().GetString("kLang_Guild.Points", new List<string> { playerScore.ToString() });
            
            List<CardStateInfo> prevCharacters = parentGuildView.playerService.GetPrevCharactersUsedForPvP();
            for (int j = 0; j < playerCharacterOrgs.Length; ++j)
            {
                // Slots beyond the number of previous PvP characters are hidden; with 2 previous
                // characters and 3 slots, slots 0 and 1 are filled and slot 2 is hidden.
                if (j >= prevCharacters.Count)
                {
                    playerCharacterOrgs[j].gameObject.SetActive(false);
                    continue;
                }

                playerCharacterOrgs[j].gameObject.SetActive(true);
                CardStateInfo cardState = prevCharacters[j];
                playerCharacterOrgs[j].SetCardStateInfo(parentGuildView.assetsMgtService, parentGuildView.cardRulesService, parentGuildView.equipmentRulesService, cardState.cardDefinitionInfo, cardState, 0, false, false, false);
            }

            // The button is only shown once a guild has been received from the server.
            if(currentGuildInfo != null)
            {
                // Matches OnLeaveOrDisbandButton: an owner with other players sees
                // assign-new-owner, an owner alone sees disband, and anyone else sees leave.
                if (currentGuildInfo.owner.id.Equals(parentGuildView.playerService.GetPlayerID()))
                {
                    if (parentGuildView.playerService.GetNumPlayersInGuild() > 1)
                    {
                        leaveOrDisbandButtonText.text = LocalizationManager.GetInstance().GetString("kLang_Button.AssignNewGuildOwner");
                    }
                    else
                    {
                        leaveOrDisbandButtonText.text = LocalizationManager.GetInstance().GetString("kLang_Button.DisbandGuild");
                    }
                }
                else
                {
                    leaveOrDisbandButtonText.text = LocalizationManager.GetInstance().GetString("kLang_Button.LeaveGuild");
                }
                leaveOrDisbandButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Adds a player once, looking up their leaderboard entry by id; later calls for an id
        /// already present are ignored, so the first list a player appears in wins.
        /// </summary>
        private void AddPlayerInfoEntry(PlayerInfo playerInfo)
        {
            if(playerEntryData.ContainsKey(playerInfo.id))
            {
                return;
            }

            PlayerInfoAndLeaderboardEntry newGuildEntryData = new PlayerInfoAndLeaderboardEntry();
            newGuildEntryData.playerInfo = playerInfo;

            // Linear search over the top entries; with no match the pair keeps a null
            // leaderboardEntry.
            for (int j = 0; j < currentTopEntries.Count; j++)
            {
                if (currentTopEntries[j].playerInfo.id.Equals(playerInfo.id))
                {
                    newGuildEntryData.leaderboardEntry = currentTopEntries[j];
                    break;
                }
            }

            playerEntryData.Add(playerInfo.id, newGuildEntryData);            
        }

        /// <summary>
        /// Rebuilds the full member list from currentGuildInfo: owner first, then admins, then
        /// members, each deduplicated through playerEntryData.
        /// </summary>
        private void PopulateMembersPanel()
        {
            for (int j = 0; j < contentParent.transform.childCount; j++)
            {
                Destroy(contentParent.transform.GetChild(j).gameObject);
            }
            // Clearing the map is needed because AddPlayerInfoEntry skips ids already present, so
            // stale entries would suppress rows.
            playerEntryData.Clear();


            AddPlayerInfoEntry(currentGuildInfo.owner);
            
            for (int j = 0; j < currentGuildInfo.admins.Count; j++)
            {
                AddPlayerInfoEntry(currentGuildInfo.admins[j]);
            }

            for (int j = 0; j < currentGuildInfo.members.Count; j++)
            {
                AddPlayerInfoEntry(currentGuildInfo.members[j]);
            }

            // Rows are created in the dictionary's enumeration order, one per distinct player id.
            foreach (KeyValuePair<string, PlayerInfoAndLeaderboardEntry> playerEntry in playerEntryData)
            {
                AddGuildMemberItem(playerEntry.Value);
            }


            //After all children were added, set scroll to top
            scrollRect.verticalNormalizedPosition = 1.0f;
        }

        /// <summary>
        /// Handles the leave/disband button with the same three cases as its label: hand over
        /// ownership, disband, or leave.
        /// </summary>
        public void OnLeaveOrDisbandButton()
        {
            if (parentGuildView.playerService.IsGuildOwner())
            {
                if(parentGuildView.playerService.GetNumPlayersInGuild() > 1)
                {
                    // The list is swapped for the ownership-transfer version and the button is
                    // hidden while a new owner is picked; a later refresh restores the normal
                    // list.
                    PopulateMembersPanelForOwnershipChange();
                    leaveOrDisbandButton.gameObject.SetActive(false);
                }
                else
                {
                    parentGuildView.OnDisbandRequested();
                }
            }
            else
            {
                parentGuildView.OnLeaveRequested();
            }
        }

        /// <summary>
        /// Lists candidates for a new owner from currentGuildInfo.members only, skipping the local
        /// player; admins listed only in admins get no row here.
        /// </summary>
        private void PopulateMembersPanelForOwnershipChange()
        {
            for (int j = 0; j < contentParent.transform.childCount; j++)
            {
                Destroy(contentParent.transform.GetChild(j).gameObject);
            }
            playerEntryData.Clear();

            
            // The local player's id is compared each pass so the owner is never offered
            // themselves.
            for (int j = 0; j < currentGuildInfo.members.Count; j++)
            {
                if (!currentGuildInfo.members[j].id.Equals(parentGuildView.playerService.GetPlayerID()))
                {
                    AddPlayerInfoEntry(currentGuildInfo.members[j]);
                }
            }

            foreach (KeyValuePair<string, PlayerInfoAndLeaderboardEntry> playerEntry in playerEntryData)
            {
                AddGuildMemberItemForNewOwner(playerEntry.Value);
            }


            //After all children were added, set scroll to top
            scrollRect.verticalNormalizedPosition = 1.0f;
        }

        /// <summary>
        /// Creates one row and decides which actions it shows from the local player's role and the
        /// target's role.
        /// </summary>
        private void AddGuildMemberItem(PlayerInfoAndLeaderboardEntry guildMember)
        {
            GuildMemberItemOrg guildMemberItem = Instantiate(memberItemOrgPrefab);
            guildMemberItem.transform.SetParent(contentParent.transform);
            // Reparenting can leave an inherited scale, so it is reset to one for each row.
            guildMemberItem.transform.localScale = Vector3.one;
            
            bool showOptions = false;
            bool canPromote = false;
            bool canDemote = false;

            bool isOwner = parentGuildView.IsPlayerGuildOwner(guildMember.playerInfo.id);
            bool isAdmin = parentGuildView.IsPlayerAnAdmin(guildMember.playerInfo.id);

            // An owner gets options on every row: demote for admins, promote for everyone else.
            if (parentGuildView.playerService.IsGuildOwner())
            {
                showOptions = true;
                
                if(isAdmin)
                {
                    canDemote = true;
                }
                else
                {
                    canPromote = true;
                }
            }
            else if(parentGuildView.playerService.IsPlayerGuildAdmin() && !isAdmin && !isOwner)
            {
                // An admin who is not the owner can only promote plain members, and has no options
                // on the owner or other admins.
                showOptions = true;
                canPromote = true;
            }
            
            // The local player's own row never shows options, whatever role they hold; this also
            // clears the owner's row when the owner is viewing.
            if(parentGuildView.playerService.GetPlayerID().Equals(guildMember.playerInfo.id))
            {
                showOptions = false;
                canPromote = false;
                canDemote = false;
            }

            // The label key falls back to member; owner is checked before admin, so an owner also
            // listed as admin is labelled owner.
            string roleKey = "kLang_Guild.Member";
            if (isOwner)
            {
                roleKey = "kLang_Guild.Owner";
            }
            else if(isAdmin)
            {
                roleKey = "kLang_Guild.Admin";
            }
            
            // The role key is passed unlocalized, together with the leaderboard entry that may be
            // null.
            guildMemberItem.Populate(parentGuildView, guildMember.playerInfo, guildMember.leaderboardEntry, roleKey, showOptions, canPromote, canDemote);

            // Remove is wired on every row, but the flags passed to Populate decide which buttons
            // the row exposes.
            guildMemberItem.onInfoButtonPressed = OnMemberInfoSelected;
            guildMemberItem.onPromoteButtonPressed = OnMemberPromoteSelected;
            guildMemberItem.onDemoteButtonPressed = OnMemberDemoteSelected;
            guildMemberItem.onRemoveButtonPressed = OnMemberRemoveSelected;

        }

        /// <summary>
        /// Builds a row for the ownership-transfer list, with only info and assign-new-owner
        /// callbacks set.
        /// </summary>
        private void AddGuildMemberItemForNewOwner(PlayerInfoAndLeaderboardEntry guildMember)
        {
            GuildMemberItemOrg guildMemberItem = Instantiate(memberItemOrgPrefab);
            guildMemberItem.transform.SetParent(contentParent.transform);
            guildMemberItem.transform.localScale = Vector3.one;
            
            // Every candidate is passed the admin role key here, whatever their actual role.
            guildMemberItem.PopulateForNewOwner(parentGuildView, guildMember.playerInfo, guildMember.leaderboardEntry, "kLang_Guild.Admin");

            guildMemberItem.onInfoButtonPressed = OnMemberInfoSelected;
            guildMemberItem.onAssignNewOwnerButtonPressed = OnAssignNewOwnerSelected;            
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Takes the guild from the player service and writes its name and id onto the passed
        /// player object before the details popup is requested, so that object is changed by this
        /// call.
        /// </summary>
        public void OnMemberInfoSelected(PlayerInfo player)
        {
            Debug.Log("OnMemberInfoSelected:" + player.name);
            GuildInfo currentGuildInfo = parentGuildView.playerService.GetPlayerGuildInfo();
            player.SetCleanGuildName(currentGuildInfo.name);
            player.guildID = currentGuildInfo.id;
            parentGuildView.showPlayerDetailsPopupViewSignal.Dispatch(player);
        }

        public void OnMemberPromoteSelected(PlayerInfo player)
        {
            Debug.Log("OnMemberPromoteSelected:" + player.name);

            PromoteMember(player);
        }

        public void OnMemberDemoteSelected(PlayerInfo player)
        {
            Debug.Log("OnMemberDemoteSelected:" + player.name);

            DemoteMember(player);
        }

        public void OnAssignNewOwnerSelected(PlayerInfo player)
        {
            Debug.Log("OnAssignNewOwnerSelected:" + player.name);

            AssignNewOwner(player);
        }

        public void OnMemberRemoveSelected(PlayerInfo player)
        {
            Debug.Log("OnMemberRemoveSelected:" + player.name);

            KickMember(player);
        }

        #endregion

        #region Action Modals

        /// <summary>
        /// Asks for confirmation before transferring ownership; nothing is sent until the confirm
        /// button's callback runs.
        /// </summary>
        public void AssignNewOwner(PlayerInfo playerInfo)
        {
            Debug.Log("AssignNewOwner:" + playerInfo.name);

            Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.TransferOwnerTitle");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.TransferOwnerBody", playerInfo.name);
            // The lambda captures playerInfo, so the confirmation acts on the player chosen when
            // the popup opened.
            panelInfo.option2ButtonCallback = () => {
                OnAssignNewOwnerConfirm(playerInfo);
            };
            panelInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
            parentGuildView.showPopup2Signal.Dispatch(panelInfo);
        }

        public void OnAssignNewOwnerConfirm(PlayerInfo playerInfo)
        {
            AssignGuildOwnerParams parameters = new AssignGuildOwnerParams();
            parameters.playerID = playerInfo.id;
            // Unlike demote and kick, this request carries both a success and a failure callback.
            parameters.successCallback = OnAssignOwnerSuccess;
            parameters.failureCallback = OnAssignOwnerFailed;            
            parentGuildView.assignGuildOwnerSignal.Dispatch(parameters);
        }
        
        /// <summary>
        /// After the success popup the list is reloaded, which also returns from the transfer list
        /// to the normal member list.
        /// </summary>
        public void OnAssignOwnerSuccess()
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.ActionCompleted");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.TransferOwnerCompleted");
            parentGuildView.showPopup1Signal.Dispatch(panelInfo);

            RefreshGuildMembersLeaderboard();
        }

        /// <summary>
        /// A failed transfer shows an error popup but does not reload the list, so the transfer
        /// list stays on screen.
        /// </summary>
        public void OnAssignOwnerFailed(string error)
        {
            // This one error code gets a localized message; any other error string is shown to the
            // user as received.
            if(error.Equals("GUILD_MEMBER_LEFT"))
            {
                Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.PlayerNotInGuild");
                parentGuildView.showPopup1Signal.Dispatch(panelInfo);
            }
            else
            {
                Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                panelInfo.descriptionText = error;
                parentGuildView.showPopup1Signal.Dispatch(panelInfo);
            }
            
        }

        /// <summary>
        /// Runs only when the player service reports the local player as an admin, and checks the
        /// target's role against the player service's guild info, not currentGuildInfo.
        /// </summary>
        public void DemoteMember(PlayerInfo player)
        {
            if (parentGuildView.playerService.IsPlayerGuildAdmin())
            {
                bool isAdmin = false;

                GuildInfo guildInfo = parentGuildView.playerService.GetPlayerGuildInfo();
                // The owner counts as an officer here, so demoting the owner passes this check and
                // reaches the confirmation popup.
                if (player.id.Equals(guildInfo.owner.id))
                {
                    isAdmin = true;
                }

                foreach (PlayerInfo admin in guildInfo.admins)
                {
                    if (player.id.Equals(admin.id))
                    {
                        isAdmin = true;
                    }
                }

                // A target who is neither owner nor admin gets an error popup and no request is
                // made.
                if (!isAdmin)
                {
                    Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                    panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                    panelInfo.descriptionText = "<Player is not an Officer>";
                    parentGuildView.showPopup1Signal.Dispatch(panelInfo);
                }
                else
                {
                    Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
                    panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.DemoteMemberTitle");
                    panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.DemoteMemberBody", player.name);
                    panelInfo.option2ButtonCallback = () => {
                        OnDemoteMemberConfirm(player.id);
                    };
                    panelInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
                    parentGuildView.showPopup2Signal.Dispatch(panelInfo);
                }
            }
        }

        /// <summary>
        /// Only a success callback is set, so a failed demote leaves the list as it was.
        /// </summary>
        public void OnDemoteMemberConfirm(string playerID)
        {
            DemoteGuildMemberParams parameters = new DemoteGuildMemberParams();
            parameters.playerID = playerID;            
            parameters.callback = OnDemoteMemberSuccess;            
            parentGuildView.demoteGuildMemberSignal.Dispatch(parameters);
        }

        public void OnDemoteMemberSuccess()
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.ActionCompleted");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.DemoteMemberCompleted");
            parentGuildView.showPopup1Signal.Dispatch(panelInfo);

            RefreshGuildMembersLeaderboard();
        }

        /// <summary>
        /// Same gate and role check as DemoteMember, then the admin cap is tested before the
        /// already-officer case.
        /// </summary>
        public void PromoteMember(PlayerInfo player)
        {
            if (parentGuildView.playerService.IsPlayerGuildAdmin())
            {
                bool isAdmin = false;

                GuildInfo guildInfo = parentGuildView.playerService.GetPlayerGuildInfo();
                if (player.id.Equals(guildInfo.owner.id))
                {
                    isAdmin = true;
                }

                foreach (PlayerInfo admin in guildInfo.admins)
                {
                    if (player.id.Equals(admin.id))
                    {
                        isAdmin = true;
                    }
                }

                // The cap check comes first, so with the cap reached even a target who is already
                // an admin sees the too-many-admins error.
                if (guildInfo.GetAdminCount() >= parentGuildView.guildRulesService.GetMaxGuildAdmins())
                {
                    Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                    panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                    panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.TooManyAdmins");
                    parentGuildView.showPopup1Signal.Dispatch(panelInfo);
                }
                else if (isAdmin)
                {
                    Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                    panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                    panelInfo.descriptionText = "<Player is already an Officer>.";
                    parentGuildView.showPopup1Signal.Dispatch(panelInfo);
                }
                else
                {
                    Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
                    panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.PromotePlayerTitle");
                    panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.PromotePlayerBody", player.name);
                    panelInfo.option2ButtonCallback = () => {
                        OnPromoteMemberConfirm(player.id);
                    };
                    panelInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
                    parentGuildView.showPopup2Signal.Dispatch(panelInfo);
                }
            }
        }

        /// <summary>
        /// Both callbacks reload the list, so the rows reflect the server state after either
        /// outcome.
        /// </summary>
        public void OnPromoteMemberConfirm(string playerID)
        {
            PromoteGuildMemberParams parameters = new PromoteGuildMemberParams();
            parameters.playerID = playerID;
            parameters.callback = OnPromoteMemberSuccess;
            parameters.failureCallback = OnPromoteMemberFailure;
            parentGuildView.promoteGuildMemberSignal.Dispatch(parameters);
        }

        public void OnPromoteMemberSuccess()
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.ActionCompleted");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.PromoteCompleted");
            parentGuildView.showPopup1Signal.Dispatch(panelInfo);

            RefreshGuildMembersLeaderboard();
        }

        /// <summary>
        /// A failed promote shows no popup here; it only reloads the members from the server.
        /// </summary>
        public void OnPromoteMemberFailure()
        {
            RefreshGuildMembersLeaderboard();
        }

        /// <summary>
        /// Does nothing unless the local player is an admin; kicking the owner is refused with a
        /// popup before any confirmation.
        /// </summary>
        public void KickMember(PlayerInfo player)
        {
            if (parentGuildView.playerService.IsPlayerGuildAdmin())
            {
                // Reads the owner from the player service's guild info each call, not from
                // currentGuildInfo.
                if(player.id.Equals(parentGuildView.playerService.GetPlayerGuildInfo().owner.id))
                {
                    Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                    panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                    panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.KickOwner");
                    parentGuildView.showPopup1Signal.Dispatch(panelInfo);
                }
                else
                {
                    Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
                    panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.KickMemberTitle");
                    panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.KickMemberBody", player.name);
                    panelInfo.option2ButtonCallback = () => {
                        OnKickMemberConfirm(player.id);
                    };
                    panelInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");

                    parentGuildView.showPopup2Signal.Dispatch(panelInfo);
                    
                }

            }
        }

        /// <summary>
        /// Only a success callback is set, so a failed kick leaves the current list unchanged.
        /// </summary>
        public void OnKickMemberConfirm(string playerID)
        {
            KickGuildMemberParams parameters = new KickGuildMemberParams();
            parameters.playerID = playerID;            
            parameters.callback = OnKickMemberSuccess;
            parentGuildView.kickGuildMemberSignal.Dispatch(parameters);
        }

        /// <summary>
        /// Reports the kick and reloads the list so the removed player's row disappears.
        /// </summary>
        public void OnKickMemberSuccess()
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.ActionCompleted");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.KickMemberCompleted");
            parentGuildView.showPopup1Signal.Dispatch(panelInfo);

            RefreshGuildMembersLeaderboard();
        }
        #endregion

    }
}
