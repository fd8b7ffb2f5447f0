/*
 * Runs the guild screen. Show fetches the player's current guild from the server behind a sync
 * popup, stores it in playerService, and then shows either the in-guild panel or the no-guild
 * panel. Join, request-invite, leave and disband each open a confirmation popup. The popup's
 * confirm callback dispatches a signal whose params carry success or failure callbacks back into
 * this view, and those callbacks pick the page again. selectedGuildID holds the chosen guild while
 * a popup is open. Player-model and guild-state updates arrive through the mediator and are
 * ignored while the view's GameObject is inactive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using strange.framework.api;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Show and Hide are the entry points for opening and closing the screen. Each child panel gets
    /// this view in its Show call, so its buttons call back into the public handlers below.
    /// </summary>
    public class GuildView : View, IGameComponent<NoParams>, HideableGameComponent
    {
        /// <summary>
        /// Set in OnGuildJoinSelected only on the by-request and open branches, and read later by
        /// the confirm handlers after the popup closes. It stays null until one of those branches
        /// runs.
        /// </summary>
        string selectedGuildID;

        /// <summary>
        /// The serialized panel references are assigned in the Unity inspector. Show, Hide and the
        /// page methods use them without null checks.
        /// </summary>
        [SerializeField]
        GuildHUDOrg guildHUDOrg;

        [SerializeField]
        NoGuildPanelOrg noGuildPanel;

        [SerializeField]
        InGuildPanelOrg inGuildPanel;

        [SerializeField]
        GuildOwnerAssignPanelOrg guildOwnerAssignPanel;

        [SerializeField]
        SearchResultsPanelOrg playerSearchPanel;

        #region Signals

        /// <summary>
        /// These are filled by injection. Most are signals whose Dispatch opens another view or
        /// runs a command. Apart from the GetCurrentGuild call in Show, guild actions reach the
        /// server only through these signals.
        /// </summary>
        [Inject] public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }

        [Inject] public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject] public IServerService serverService { get; set; }
        [Inject] public PlayerService playerService { get; set; }

        [Inject] public GameRulesService gameRulesService { get; set; }
        [Inject] public PlayerRulesService playerRulesService { get; set; }
        [Inject] public QuestDefinitionService questService { get; set; }
        [Inject] public TimeService timeService { get; set; }
        [Inject] public PvPRulesService pvpRulesService { get; set; }
        [Inject] public FtueManagerService ftueManagerService { get; set; }
        [Inject] public CardDefinitionService cardDefinitionService { get; set; }
        [Inject] public CardRulesService cardRulesService { get; set; }
        [Inject] public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject] public ShowPlayerDetailsPopupViewSignal<PlayerInfo> showPlayerDetailsPopupViewSignal { get; set; }

        [Inject] public GuildRulesService guildRulesService { get; set; }

        [Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        [Inject] public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal { get; set; }

        [Inject] public CreateGuildSignal<CreateGuildParams> createGuildSignal {get; set;}

        [Inject] public JoinGuildSignal<JoinGuildParams> joinGuildSignal {get; set;}

        [Inject] public RequestInviteSignal<RequestInviteParams> requestInviteSignal {get; set;}

        [Inject] public LeaveGuildSignal<LeaveGuildParams> leaveGuildSignal {get; set;}

        [Inject] public KickGuildMemberSignal<KickGuildMemberParams> kickGuildMemberSignal {get; set;}

        [Inject] public AssignGuildOwnerSignal<AssignGuildOwnerParams> assignGuildOwnerSignal {get; set;}

        [Inject] public PromoteGuildMemberSignal<PromoteGuildMemberParams> promoteGuildMemberSignal {get; set;}
        [Inject] public DemoteGuildMemberSignal<DemoteGuildMemberParams> demoteGuildMemberSignal {get; set;}

        [Inject] public RevokeGuildInviteSignal<RevokeGuildInviteParams> revokeGuildInviteSignal {get; set;}
        [Inject] public InvitePlayerToGuildSignal<InvitePlayerToGuildParams> invitePlayerToGuildSignal {get; set;}

        [Inject] public ApproveJoinRequestSignal<ApproveJoinRequestParams> approveJoinRequestSignal {get; set;}
        [Inject] public DenyJoinRequestSignal<DenyJoinRequestParams> denyJoinRequestSignal {get; set;}

        [Inject] public DisbandGuildSignal<DisbandGuildParams> disbandGuildSignal {get; set;}
        [Inject] public ShowChatViewSignal<ChatViewParams> showChatViewSignal { get; set; }
        [Inject] public ShowGuildViewPopupsSignal<GuildViewPopupsParams> showGuildViewPopupsSignal { get; set; }

        [Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
        [Inject] public ShowPopupTextInputSignal<PanelTextInputParams> showPopupTextInputSignal { get; set; }
        [Inject] public ShowShipmentsViewSignal<ShipmentsViewParams> showShipmentsViewSignal { get; set; }

        [Inject] public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }
        [Inject] public ShowGuildDetailsPopupViewSignal<string> showGuildDetailsPopupViewSignal { get; set; }

        [Inject] public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }
        [Inject] public HomeButtonTriggeredSignal homeButtonTriggered { get; set; }

        [Inject] public ClaimQuestCommandSignal<ClaimQuestCommandParams> claimQuestCommandSignal { get; set; }
        [Inject] public NavigateDeepLinkSignal<string, IViewParams> navigateDeepLinkSignal { get; set; }

        [Inject] public ShowChatBarViewSignal<ChatBarViewParams> showChatBarViewSignal { get; set; }
        [Inject] public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal { get; set; }
        [Inject] public ShowManageGuildPopupViewSignal<NoParams> showManageGuildPopupViewSignal { get; set; }
        #endregion

        #region Unity
        /// <summary>
        /// The mediator calls this when its StartSignal fires. It is empty here but virtual, so a
        /// subclass can add startup work.
        /// </summary>
        public virtual void Init()
        {
        }

        public void Show(NoParams ignored)
        {
            // The GameObject is activated before the fetch, so the activeSelf checks in
            // OnGuildStateChanged and OnPlayerModelUpdated pass while the request is in flight.
            gameObject.SetActive(true);

            guildHUDOrg.Populate(this);
            playerSearchPanel.Hide();

            // Both pages are hidden until the server answers, so no stale guild page shows during
            // the request.
            inGuildPanel.Hide();
            noGuildPanel.Hide();

            // Each callback below dispatches false, so the sync popup closes whether the request
            // succeeds or fails.
            showServerSyncPopupSignal.Dispatch(true);
            serverService.GetServerManager().GetCurrentGuild(response =>
            {
                // The guild info must be stored before ShowProperGuildPage, because HasGuild reads
                // it from playerService.
                playerService.UpdateGuildInfo(response.guild);

                ShowProperGuildPage();
                showServerSyncPopupSignal.Dispatch(false);
            },
            (httpError, errorResponse) =>
            {
                // On error the popup closes but no page is shown. Both panels stay hidden and only
                // the HUD is visible.
                showServerSyncPopupSignal.Dispatch(false);
            }
            );
        }

        /// <summary>
        /// Chooses the page from the guild state cached in playerService. It does not query the
        /// server.
        /// </summary>
        void ShowProperGuildPage()
        {
            if (playerService.HasGuild())
            {
                ShowGuildInfoPage();
            }
            else
            {
                ShowNoGuildPage();
            }
        }

        /// <summary>
        /// Guild data in playerService is left as is. The next Show fetches it again and
        /// repopulates the HUD.
        /// </summary>
        public void Hide()
        {
            playerSearchPanel.Hide();
            inGuildPanel.Hide();
            noGuildPanel.Hide();

            gameObject.SetActive(false);
        }

        public void ShowGuildTierRewards()
        {
            // GuildViewPopupsParams has no fields, so this signal only tells the popups view to
            // open.
            GuildViewPopupsParams viewParams = new GuildViewPopupsParams();
            showGuildViewPopupsSignal.Dispatch(viewParams);
        }


        public void ShowPlayerSearchPanel(PlayerSearchResponse response, Action callback)
        {
            // The callback is passed straight through to the search panel, which decides when to
            // invoke it.
            playerSearchPanel.Show(this, response, callback);
        }

        public void OnManageGuildPanelButton()
        {
            // The payload is null because the signal is typed on NoParams and carries no data.
            showManageGuildPopupViewSignal.Dispatch(null);
        }


        public void OnNavBackButton()
        {
            // During a mandatory FTUE phase the back button does nothing: no sound, no trigger, no
            // navigation.
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);

            // we trigger these here because we want to track the button presses, we don't want to know when
            // the game has decided to navigate us somewhere else
            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.GuildViewExitedOrGuildJoined);
            navBackButtonTriggered.Dispatch(true);
        }

        /// <summary>
        /// During a mandatory FTUE phase, Home works only while the FTUE is highlighting the HUD
        /// home button. Otherwise the press is ignored.
        /// </summary>
        public void OnNavHomeButton()
        {
            if (ftueManagerService.IsInMandatoryFlowPhase())
            {
                FtueSequenceStepHighlight.HighlightElements element = ftueManagerService.GetHighlightedElement();
                if (element != FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton)
                {
                    return;
                }
            }
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);

            homeButtonTriggered.Dispatch();
        }

        /// <summary>
        /// This only answers for the join-guild button. For any other highlight element, or while
        /// the view is inactive, the callback is never invoked.
        /// </summary>
        public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            RectTransform rTrans = null;
            switch (highlight.highlightElement)
            {
                case FtueSequenceStepHighlight.HighlightElements.GuildView_JoinGuildButton:
                {
                    rTrans = noGuildPanel.GetFirstJoinButton();
                    highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
                    break;
                }
            }

            // If the no-guild panel has no join button to return, rTrans stays null and the FTUE
            // gets no reply.
            if (rTrans != null)
            {
                highlight.element = rTrans;
                callback(highlight);
            }
        }

        #endregion

        #region IViewParams
        /// <summary>
        /// Hides the view and returns true to the caller.
        /// </summary>
        public bool OnNavBackButtonTriggered()
        {
            Hide();
            return true;
        }
        #endregion

        #region Guild Pages

        void ShowGuildInfoPage()
        {
            // The trigger fires only when the in-guild panel was not already visible. Repeated
            // refreshes from OnGuildStateChanged therefore do not send it again.
            if (!inGuildPanel.gameObject.activeSelf)
            {
                ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.GuildViewEnteredInGuild);
            }

            noGuildPanel.Hide();
            guildOwnerAssignPanel.Hide();
            inGuildPanel.Show(this);

            // Default chat-bar params are sent here. The no-guild page, by contrast, explicitly
            // sets isVisible to false.
            showChatBarViewSignal.Dispatch(new ChatBarViewParams());
        }

        /// <summary>
        /// Shows the assign-owner panel on top without hiding the in-guild panel.
        /// </summary>
        void ShowAssignOwnerPage()
        {
            guildOwnerAssignPanel.Show(this);
        }

        /// <summary>
        /// Hides both the assign-owner panel and the in-guild panel, so this can be called from any
        /// page state.
        /// </summary>
        void ShowNoGuildPage()
        {
            guildOwnerAssignPanel.Hide();
            inGuildPanel.Hide();
            noGuildPanel.Show(this);

            // hide the chat bar when there is no guild
            ChatBarViewParams chatBarParams = new ChatBarViewParams();
            chatBarParams.isVisible = false;
            showChatBarViewSignal.Dispatch(chatBarParams);
        }

        #endregion

        public void OnGuildCreated()
        {
            ShowGuildInfoPage();
        }

        public void OnGuildInfoSelected(GuildInfo guildInfo)
        {
            showGuildDetailsPopupViewSignal.Dispatch(guildInfo.id);
        }

        public void OnGuildJoinSelected(GuildInfo guildInfo)
        {
            // The FTUE trigger is sent before any checks, so it fires even when the join is then
            // refused.
            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.GuildViewExitedOrGuildJoined);

            // The level check comes before the access-type check. With a minimum of 10 and a
            // player at level 8, the level popup shows whatever the guild's access type.
            if (playerService.GetPlayerLevel() < guildRulesService.GetMinPlayerLevel())
            {
                // player isn't a high enough level for the guild
                Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                panelInfo.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                panelInfo.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.NotHighEnoughLevelTitle");
                panelInfo.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.NotHighEnoughLevelBody", new List<string>{guildRulesService.GetMinPlayerLevel().ToString()});
                showPopup1Signal.Dispatch(panelInfo);

                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            }
            else if (guildInfo.accessType == GuildAccessType.INVITE_ONLY)
            {
                // guild is invite only
                Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                panelInfo.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                panelInfo.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.GuildIsPrivateTitle");
                panelInfo.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.GuildIsPrivateBody", new List<string>{guildRulesService.GetMinPlayerLevel().ToString()});
                showPopup1Signal.Dispatch(panelInfo);

                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            }
            else if (guildInfo.accessType == GuildAccessType.BY_REQUEST)
            {
                // The ID is stored so OnRequestInviteConfirm can read it after the user confirms.
                selectedGuildID = guildInfo.id;

                Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
                panelInfo.titleText = "Join?";
                panelInfo.descriptionText = "Are you sure you wish to request an invite to join this guild?";
                panelInfo.option2ButtonCallback = OnRequestInviteConfirm;
                panelInfo.option2ButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
                showPopup2Signal.Dispatch(panelInfo);

                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            }
            else
            {
                selectedGuildID = guildInfo.id;

                Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
                panelInfo.titleText = "Join?";
                panelInfo.descriptionText = "Are you sure you wish to ask to join this guild?";
                panelInfo.option2ButtonCallback = OnJoinGuildConfirm;
                panelInfo.option2ButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
                showPopup2Signal.Dispatch(panelInfo);

                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            }
        }

        /// <summary>
        /// Called by the two-choice popup. The request-invite command gets the stored guild ID and
        /// calls back only on success.
        /// </summary>
        public void OnRequestInviteConfirm()
        {
            RequestInviteParams requestInviteParams = new RequestInviteParams();
            requestInviteParams.guildID = selectedGuildID;
            requestInviteParams.callback = OnRequestInviteSuccess;
            requestInviteSignal.Dispatch(requestInviteParams);
        }

        public void OnRequestInviteSuccess()
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.InviteRequestedTitle");
            panelInfo.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.InviteRequestedBody");
            showPopup1Signal.Dispatch(panelInfo);
        }

        /// <summary>
        /// Unlike a request, a join has both outcomes wired: success goes to the in-guild page,
        /// failure back to the no-guild page.
        /// </summary>
        public void OnJoinGuildConfirm()
        {
            JoinGuildParams joinGuildParams = new JoinGuildParams();
            joinGuildParams.guildID = selectedGuildID;
            joinGuildParams.successCallback = OnJoinGuildSuccess;
            joinGuildParams.failureCallback = OnJoinGuildFailure;
            joinGuildSignal.Dispatch(joinGuildParams);
        }

        public void OnJoinGuildSuccess()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Guild_Join);
            ShowGuildInfoPage();
        }

        /// <summary>
        /// A failed join re-shows the no-guild page, so the join list stays in front of the player.
        /// </summary>
        public void OnJoinGuildFailure()
        {
            ShowNoGuildPage();
        }


        /// <summary>
        /// Chat opens only if the game rules enable it and the player is allowed to see some chat.
        /// Otherwise the button silently does nothing.
        /// </summary>
        public void OnGuildChatButton()
        {
            if (!gameRulesService.IsChatEnabled())
            {
                return;
            }
            if (!playerService.CanShowAnyChat())
            {
                return;
            }

            ChatViewParams chatParams = new ChatViewParams();
            showChatViewSignal.Dispatch(chatParams);
        }

        /// <summary>
        /// Compares against the owner in the guild info cached in playerService, not data from the
        /// server.
        /// </summary>
        public bool IsPlayerGuildOwner(string playerID)
        {
            GuildInfo guildInfo = playerService.GetPlayerGuildInfo();
            if (guildInfo.owner.id.Equals(playerID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The owner counts as an admin. Otherwise the admins list is scanned linearly until a
        /// matching ID is found.
        /// </summary>
        public bool IsPlayerAnAdmin(string playerID)
        {
            GuildInfo guildInfo = playerService.GetPlayerGuildInfo();
            if (playerID.Equals(guildInfo.owner.id))
            {
                return true;
            }
            for (int i = 0; i < guildInfo.admins.Count; i++)
            {
                if (playerID.Equals(guildInfo.admins[i].id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the owner gets the disband popup. For anyone else this handler does nothing.
        /// </summary>
        public void OnDisbandRequested()
        {
            if (playerService.IsGuildOwner())
            {
                Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
                panelInfo.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.DisbandGuildTitle");
                panelInfo.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.DisbandGuildBody");
                panelInfo.option2ButtonCallback = OnDisbandGuildConfirm;
                panelInfo.option2ButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
                showPopup2Signal.Dispatch(panelInfo);
            }
        }

        /// <summary>
        /// This is the mirror of OnDisbandRequested: an owner gets no leave popup, only non-owners
        /// can leave here.
        /// </summary>
        public void OnLeaveRequested()
        {
            if (!playerService.IsGuildOwner())
            {
                Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
                panelInfo.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.LeaveGuildTitle");
                panelInfo.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.LeaveGuildBody");
                panelInfo.option2ButtonCallback = OnLeaveGuildConfirm;
                panelInfo.option2ButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
                showPopup2Signal.Dispatch(panelInfo);
            }
        }


        /// <summary>
        /// On success the no-guild page is shown. On failure the in-guild panel refreshes its own
        /// state instead.
        /// </summary>
        public void OnDisbandGuildConfirm()
        {
            DisbandGuildParams disbandGuildParams = new DisbandGuildParams();
            disbandGuildParams.guildID = selectedGuildID;
            disbandGuildParams.successCallback = OnDisbandGuildSuccess;
            disbandGuildParams.failureCallback = OnDisbandGuildFailure;
            disbandGuildSignal.Dispatch(disbandGuildParams);
        }

        public void OnDisbandGuildSuccess()
        {
            ShowNoGuildPage();
        }

        public void OnDisbandGuildFailure()
        {
            inGuildPanel.OnGuildStateChanged();
        }

        /// <summary>
        /// Only a success callback is set, so if the leave fails the current page stays as it is.
        /// </summary>
        public void OnLeaveGuildConfirm()
        {
            LeaveGuildParams leaveGuildParams = new LeaveGuildParams();
            leaveGuildParams.callback = OnLeaveGuildSuccess;
            leaveGuildSignal.Dispatch(leaveGuildParams);
        }

        public void OnLeaveGuildSuccess()
        {
            ShowNoGuildPage();
        }

        public void OnGoldDetails()
        {
            // The item ID strings must match IDs that the item-details popup can resolve.
            showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams{itemId = "Gold"});
        }

        public void OnGuildCurrencyDetails()
        {
            showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams{itemId = "GuildCurrency"});
        }

        /// <summary>
        /// Updates that arrive while the view is inactive are dropped. Show repopulates the HUD the
        /// next time it opens.
        /// </summary>
        public void OnPlayerModelUpdated()
        {
            if (gameObject.activeSelf)
            {
                inGuildPanel.OnPlayerModelUpdated();
                guildHUDOrg.UpdateValues();
            }
        }

        /// <summary>
        /// The mediator wires both guild-state and quest updates to this method. The page is picked
        /// first, and the in-guild panel refreshes only when the player has a guild, since
        /// otherwise that panel is hidden.
        /// </summary>
        public void OnGuildStateChanged()
        {
            if (gameObject.activeSelf)
            {
                ShowProperGuildPage();

                if (playerService.HasGuild())
                {
                    inGuildPanel.OnGuildStateChanged();
                }
            }
        }

    }
}
