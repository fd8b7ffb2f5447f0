/*
 * Shows one guild's details in a popup. PopulateAndShow asks the server for the guild, then fills
 * the name, motto, rank and member-count labels, decides which join button to show, and rebuilds
 * the member list. The loaded guild is stored in currentGuild, and the join handlers read it
 * later. OnGuildJoinSelected checks the player's level and the guild's access type, then opens a
 * confirm popup. Its confirm option leads to OnRequestInviteConfirm or OnJoinGuildConfirm, which
 * dispatch signals carrying callbacks back into this view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Popup view; one instance is reused, and each PopulateAndShow call replaces its labels,
    /// buttons and member rows for the requested guild.
    /// </summary>
    public class GuildDetailsPopupView : View
    {
        [SerializeField]
        private TMP_Text                nameLabel;
        [SerializeField]
        private TMP_Text                mottoLabel;
        [SerializeField]
        private TMP_Text                rankLabel;
        [SerializeField]
        private TMP_Text                membersLabel;
        [SerializeField]
        private GameObject              detailsPanel;
        [SerializeField]
        private UnityEngine.UI.Button   joinOpenButton;
        [SerializeField]
        private UnityEngine.UI.Button   requestJoinButton;
        [SerializeField]
        private UnityEngine.UI.Button   inviteOnlyButton;

        [SerializeField]
        private GuildDetailsMemberItemOrg   guildDetailsMemberItemOrgPrefab;
        [SerializeField]
        private Transform                   contentParent;

        /// <summary>
        /// Set only in the GetGuild success callback; the join handlers dereference it, so they
        /// assume a guild has already loaded.
        /// </summary>
        GuildInfo                           currentGuild;
        /// <summary>
        /// Player ids that already have a row in the current list, so a player listed in more than
        /// one group gets a single row.
        /// </summary>
        List<string>                        membersAdded = new List<string>();

        [Inject]
		public MonocleAssetsManagementService assetsMgtService{ get; set; }
        [Inject]
        public CardDefinitionService cardDefinitionService{ get; set; }
        [Inject]
        public PlayerService playerService{ get; set; }
        [Inject]
        public GuildRulesService guildRulesService{get;set;}
        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal{ get; set; }
        [Inject]
        public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal{ get; set; }
        [Inject]
        public IServerService serverService{ get; set; }
        [Inject]
        public JoinGuildSignal<JoinGuildParams> joinGuildSignal{ get; set; }
        [Inject]
        public RequestInviteSignal<RequestInviteParams> requestInviteSignal{ get; set; }

		public virtual void Init()
		{
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}


        public void PopulateAndShow(string guildId)
        {
			gameObject.SetActive(true);
            // The details stay hidden until the response arrives, so a previously shown guild's
            // data is not visible while loading.
            detailsPanel.SetActive(false);

            serverService.GetServerManager().GetGuild(guildId,
                (guildsLbResp) =>
				{
                    currentGuild = guildsLbResp.guild;
                    detailsPanel.SetActive(true);

                    nameLabel.text = guildsLbResp.guild.name;
                    mottoLabel.text = guildsLbResp.guild.motto;

                    // The rank falls back to the localized "None" text; it is replaced only when a
                    // leaderboard entry exists with a positive rank, e.g. rank 12 shows "12" while
                    // rank 0 or no entry shows "None".
                    string rankStr = LocalizationManager.GetInstance().GetString("kLang_Guild.None");
                    if( guildsLbResp.guildCurrentLeaderboardEntry != null &&
                        guildsLbResp.guildCurrentLeaderboardEntry.rank > 0)
                    {
                        rankStr = guildsLbResp.guildCurrentLeaderboardEntry.rank.ToString();
                    }
                    rankLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildRank", rankStr);

                    // Current members over the rules service's maximum, e.g. 18 members with a
                    // maximum of 30 gives "18/30".
                    string memberStr = guildsLbResp.guild.memberCount + "/" + guildRulesService.GetMaxGuildMembers();
                    membersLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.Members", memberStr);

                    GuildInfo playerGuild = playerService.GetPlayerGuildInfo();
                    // When the player views their own guild, all three join buttons are hidden;
                    // otherwise exactly one is shown per access type.
                    if(  playerGuild != null && playerGuild.id.Equals(guildId))
                    {
                        joinOpenButton.gameObject.SetActive(false);
                        requestJoinButton.gameObject.SetActive(false);
                        inviteOnlyButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        // The switch has no default, so an access type outside these three cases
                        // leaves the buttons as they were from the previous display.
                        switch (guildsLbResp.guild.accessType)
                        {
                            case GuildAccessType.OPEN:
                                joinOpenButton.gameObject.SetActive(true);
                                requestJoinButton.gameObject.SetActive(false);
                                inviteOnlyButton.gameObject.SetActive(false);
                                break;
                            case GuildAccessType.BY_REQUEST:
                                joinOpenButton.gameObject.SetActive(false);
                                requestJoinButton.gameObject.SetActive(true);
                                inviteOnlyButton.gameObject.SetActive(false);
                                break;
                            case GuildAccessType.INVITE_ONLY:
                                joinOpenButton.gameObject.SetActive(false);
                                requestJoinButton.gameObject.SetActive(false);
                                inviteOnlyButton.gameObject.SetActive(true);
                                break;
                        }
                    }

                    // The id set is cleared alongside the rows so that reopening the popup does
                    // not skip players seen last time.
                    membersAdded.Clear();
                    // Unity's Destroy takes effect at the end of the frame, so childCount does not
                    // shrink inside this loop and indexing by i reaches every child.
                    for (int i = 0; i < contentParent.transform.childCount; i++)
                    {
                        Destroy(contentParent.transform.GetChild(i).gameObject);
                    }

                    // Owner first, then admins, then members; since AddMember ignores repeated
                    // ids, a player listed in several groups keeps the first role label, e.g. an
                    // owner also listed as admin shows as Owner.
                    AddMember( guildsLbResp.guild.owner, "kLang_Guild.Owner");

                    foreach ( PlayerInfo admin in guildsLbResp.guild.admins )
                    {
                        AddMember(admin, "kLang_Guild.Admin");
                    }

                    foreach ( PlayerInfo member in guildsLbResp.guild.members )
                    {
                        AddMember(member, "kLang_Guild.Member");
                    }
                },
                (httpError, errorResponse) => {
                    // On a failed request the whole popup is hidden; the details panel was already
                    // deactivated above.
                    Hide();
                }
			);
        }

        /// <summary>
        /// Adds one member row unless the id is already present; the row gets the role's
        /// localization key and its own Populate does the display.
        /// </summary>
        void AddMember( PlayerInfo player, string roleLocString)
        {
            if( membersAdded.Contains(player.id))
            {
                return;
            }

            membersAdded.Add(player.id);
            GuildDetailsMemberItemOrg memberOrg = Instantiate(guildDetailsMemberItemOrgPrefab, contentParent);
            // Forces unit scale on the new row under the content parent.
            memberOrg.transform.localScale = Vector3.one;

            memberOrg.Populate(player, roleLocString);
        }

        /// <summary>
        /// Checks run in order: level gate, then invite-only, then a confirm popup chosen by access
        /// type; each blocking case returns after its info popup.
        /// </summary>
        public void OnGuildJoinSelected()
        {
            // E.g. with a minimum level of 10, a level 8 player gets the not-high-enough popup
            // with "10" filled into its body.
            if (playerService.GetPlayerLevel() < guildRulesService.GetMinPlayerLevel())
            {
                Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
                popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.NotHighEnoughLevelTitle");
                popupInfo.descriptionText = LocalizationManager.GetInstance().GetString(
                    "kLang_Guild.NotHighEnoughLevelBody", new List<string>() {
                        guildRulesService.GetMinPlayerLevel().ToString()
                    });
                showPopup1Signal.Dispatch(popupInfo);
                return;
            }

            if( currentGuild.accessType == GuildAccessType.INVITE_ONLY)
            {
                Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
                popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildIsPrivateTitle");
                popupInfo.descriptionText = LocalizationManager.GetInstance().GetString(
                    "kLang_Guild.GuildIsPrivateBody", new List<string>() {
                        guildRulesService.GetMinPlayerLevel().ToString()
                    });
                showPopup1Signal.Dispatch(popupInfo);
                return;
            }

            // BY_REQUEST leads to an invite request; the else branch covers OPEN and any other
            // access type and leads to a direct join.
            if( currentGuild.accessType == GuildAccessType.BY_REQUEST)
            {
                Panel2ChoiceInfo popupInfo = new Panel2ChoiceInfo();
                popupInfo.titleText = "Join?";
                popupInfo.descriptionText = "Are you sure you wish to request an invite to join this guild?";
                // The confirm button is option 2; nothing happens here until the player presses
                // it.
                popupInfo.option2ButtonCallback = OnRequestInviteConfirm;
                popupInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
                showPopup2Signal.Dispatch(popupInfo);
            }
            else
            {
                Panel2ChoiceInfo popupInfo = new Panel2ChoiceInfo();
                popupInfo.titleText = "Join?";
                popupInfo.descriptionText = "Are you sure you wish to ask to join this guild?";
                popupInfo.option2ButtonCallback = OnJoinGuildConfirm;
                popupInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
                showPopup2Signal.Dispatch(popupInfo);
            }
        }

        /// <summary>
        /// Sends an invite request for the loaded guild; the confirmation popup is shown only via
        /// the success callback passed along.
        /// </summary>
        public void OnRequestInviteConfirm()
        {
            RequestInviteParams inviteParams = new RequestInviteParams();
            inviteParams.guildID = currentGuild.id;
            inviteParams.callback = OnRequestInviteSuccess;
            requestInviteSignal.Dispatch( inviteParams);
        }

        public void OnRequestInviteSuccess()
        {
            Panel1ChoiceInfo popup = new Panel1ChoiceInfo();
            popup.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            popup.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.InviteRequestedTitle");
            popup.descriptionText = LocalizationManager.GetInstance().GetString(
                "kLang_Guild.InviteRequestedBody");
            showPopup1Signal.Dispatch(popup);
        }

        /// <summary>
        /// A player already in a guild gets a second popup about switching guilds, and JoinGuild
        /// runs only if they confirm it; otherwise the join goes ahead at once.
        /// </summary>
        public void OnJoinGuildConfirm()
        {
            if( playerService.HasGuild() )
            {
                Panel2ChoiceInfo popupInfo = new Panel2ChoiceInfo();
                popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.ConfirmSwitchGuildsBody");
                popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.ConfirmSwitchGuildsTitle");
                popupInfo.option2ButtonCallback = JoinGuild;
                popupInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                showPopup2Signal.Dispatch(popupInfo);
            }
            else 
            {
                JoinGuild();
            }
        }

        /// <summary>
        /// Dispatches the join for the loaded guild's id with success and failure callbacks into
        /// this view.
        /// </summary>
        void JoinGuild()
        {
            JoinGuildParams joinGuildParams = new JoinGuildParams();
            joinGuildParams.guildID = currentGuild.id;
            joinGuildParams.successCallback = OnJoinGuildSuccess;
            joinGuildParams.failureCallback = OnJoinGuildFailure;
            joinGuildSignal.Dispatch(joinGuildParams);
        }

        /// <summary>
        /// Hides all join buttons after a successful join, the same state PopulateAndShow sets for
        /// the player's own guild.
        /// </summary>
        public void OnJoinGuildSuccess()
        {
            joinOpenButton.gameObject.SetActive(false);
            requestJoinButton.gameObject.SetActive(false);
            inviteOnlyButton.gameObject.SetActive(false);
        }

        public void OnJoinGuildFailure()
        {

        }

        /// <summary>
        /// Closing only deactivates the popup; currentGuild and the member rows remain until the
        /// next PopulateAndShow.
        /// </summary>
        public void OnCloseButton()
        {
            Hide();
        }
	}
}
