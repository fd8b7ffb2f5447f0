/*
 * Runs the tabbed panel shown while the player is in a guild. Four buttons switch among the tasks,
 * members, leaderboard and invites sub-panels; each switch shows one sub-panel, hides the other
 * three and gives its button the selected sprite. Show stores the parent GuildView, whose services
 * and signals the other methods read, so Show must run before any button handler. Badges and
 * button labels are rebuilt from the player's guild info on Show and on guild state changes. The
 * tasks tab remembers the reward it displayed, so the claim button can send that reward to the
 * claim command, and a confirmed claim reloads the tab.
 */
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class InGuildPanelOrg : MonoBehaviour
    {
        [SerializeField]
        private GuildTasksPanelOrg guildTasksPanelOrg;

        [SerializeField]
        private GuildMembersPanelOrg guildMembersPanelOrg;

        [SerializeField]
        private GuildInvitesPanelOrg guildInvitesPanelOrg;

        [SerializeField]
        private GlobalLeaderboardPanelOrg leaderboardsPanelOrg;

        [Header("Button Swap Data")]
        [SerializeField]
        private Sprite unselectedButtonSprite;

        [SerializeField]
        private Sprite selectedButtonSprite;

        [SerializeField]
        private Button guildTasksButton;

        [SerializeField]
        private Button guildMembersButton;

        [SerializeField]
        private Button guildLeaderboardButton;

        [SerializeField]
        private Button guildInvitesButton;

        [SerializeField]
        private ButtonBadgeOrg tasksButtonBadge;

        [SerializeField]
        private ButtonBadgeOrg invitesButtonBadge;

        [SerializeField]
        private TMPro.TMP_Text guildTasksButtonLabel;

        [SerializeField]
        private TMPro.TMP_Text guildMembersButtonLabel;

        [SerializeField]
        private TMPro.TMP_Text guildLeaderboardButtonLabel;

        [SerializeField]
        private TMPro.TMP_Text guildInvitesButtonLabel;

        /// <summary>
        /// Set by Show and used by every handler. RefreshBadgesAndButtonLabels skips its work while
        /// this is still null.
        /// </summary>
        private GuildView parentGuildView;

        /// <summary>
        /// Reward definition last loaded by ShowGuildTasks. OnTaskClaimButton claims this one and
        /// does nothing while it is null.
        /// </summary>
        private QuestDefinitionInfo currentQuestTaskReward;

        /// <summary>
        /// True from the first Show until the next Hide, so that only the first Show resets to the
        /// tasks tab and later calls keep the tab the player chose.
        /// </summary>
        private bool hasShown = false;

        public void Show(GuildView parentView)
        {
            parentGuildView = parentView;

            gameObject.SetActive(true);

            // The leaderboard is hidden only on the first Show after Hide, so an active
            // leaderboard tab keeps its sub-panel when the panel is shown again.
            if (!hasShown)
            {
                leaderboardsPanelOrg.Hide();
            }

            if (!hasShown)
            {
                // The first Show after Hide always opens the tasks tab, which also loads the
                // current quest reward.
                ShowGuildTasks();
            }

            // Leave Invites if guild admin status is lost
            if (guildInvitesPanelOrg.gameObject.activeSelf && !parentGuildView.playerService.IsPlayerGuildAdmin())
            {
                ShowGuildTasks();
            }

            // Set before the refresh so that a later Show leaves the chosen tab alone. The refresh
            // runs on every Show so the badges reflect the latest counts.
            hasShown = true;
            RefreshBadgesAndButtonLabels();
        }

        /// <summary>
        /// Rebuilds both badges and all four labels from the player service. Nothing changes when
        /// there is no parent view yet or when the player has no guild info.
        /// </summary>
        private void RefreshBadgesAndButtonLabels()
        {
            if (parentGuildView != null)
            {
                jalvabex.prirovex.monocle.server.Requests.GuildInfo currentGuildInfo = parentGuildView.playerService.GetPlayerGuildInfo();
                if (currentGuildInfo != null)
                {
                    // Only admins see the pending invite count; for everyone else the invites
                    // badge is forced to 0.
                    if (parentGuildView.playerService.IsPlayerGuildAdmin())
                    {
                        int numInvites = parentGuildView.playerService.GetNumberOfGuildInviteRequests();
                        invitesButtonBadge.SetValue(numInvites, true);
                    }
                    else
                    {
                        invitesButtonBadge.SetValue(0, true);
                    }

                    // The tasks badge shows how many quest rewards are ready to claim.
                    tasksButtonBadge.SetValue(parentGuildView.playerService.CountClaimableQuestRewards(), true);

                    guildTasksButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.Tasks");

                    // Builds count over capacity for the members label: for example, 12 members
                    // with a maximum of 30 gives "12/30", which is passed as the argument of the
                    // localized members string.
                    string numMembersStr = currentGuildInfo.memberCount + "/" + parentGuildView.guildRulesService.GetMaxGuildMembers();
                    guildMembersButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.MembersLabel", numMembersStr);

                    guildLeaderboardButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.Leaderboards");
                    guildInvitesButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.Invites");
                }
            }
        }

        /// <summary>
        /// Called when guild data changes. The labels are rebuilt, and if the members tab is open
        /// its Show is called again; hidden tabs are left as they are.
        /// </summary>
        public void OnGuildStateChanged()
        {
            RefreshBadgesAndButtonLabels();

            if (guildMembersPanelOrg.gameObject.activeSelf)
            {
                guildMembersPanelOrg.Show(parentGuildView);
            }
        }

        public void OnPlayerModelUpdated()
        {
            // Acts only while this panel is active, the parent view is set and the player has
            // guild info.
            if (parentGuildView != null && parentGuildView.playerService.GetPlayerGuildInfo() != null && gameObject.activeSelf)
            {
                if (guildMembersPanelOrg.gameObject.activeSelf)
                {
                }

                if (guildInvitesPanelOrg.gameObject.activeSelf)
                {
                }
            }
        }

        /// <summary>
        /// Clearing hasShown makes the next Show start again on the tasks tab with the leaderboard
        /// hidden.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            hasShown = false;
        }

        /// <summary>
        /// Like the members and leaderboard handlers, this plays a click and sends the FTUE
        /// navigation trigger before switching tab.
        /// </summary>
        public void OnGuildTasksButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            parentGuildView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
            ShowGuildTasks();
        }

        /// <summary>
        /// Shared by the tasks button, the first Show, the invites fallback and a confirmed claim.
        /// It fetches the currently valid quest reward, stores it for the claim button and passes
        /// it to the tasks sub-panel.
        /// </summary>
        private void ShowGuildTasks()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            currentQuestTaskReward = parentGuildView.questService.GetValidQuestTaskRewardDefinition();
            guildTasksPanelOrg.Show(parentGuildView, currentQuestTaskReward);
            leaderboardsPanelOrg.Hide();
            guildMembersPanelOrg.Hide();
            guildInvitesPanelOrg.Hide();

            guildTasksButton.image.sprite = selectedButtonSprite;
            guildMembersButton.image.sprite = unselectedButtonSprite;
            guildLeaderboardButton.image.sprite = unselectedButtonSprite;
            guildInvitesButton.image.sprite = unselectedButtonSprite;
        }

        public void OnGuildMembersButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            parentGuildView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
            guildTasksPanelOrg.Hide();
            leaderboardsPanelOrg.Hide();
            guildMembersPanelOrg.Show(parentGuildView);
            guildInvitesPanelOrg.Hide();

            guildTasksButton.image.sprite = unselectedButtonSprite;
            guildMembersButton.image.sprite = selectedButtonSprite;
            guildLeaderboardButton.image.sprite = unselectedButtonSprite;
            guildInvitesButton.image.sprite = unselectedButtonSprite;
        }

        public void OnGuildLeaderboardButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            parentGuildView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
            guildTasksPanelOrg.Hide();
            leaderboardsPanelOrg.Show(parentGuildView);
            guildMembersPanelOrg.Hide();
            guildInvitesPanelOrg.Hide();

            guildTasksButton.image.sprite = unselectedButtonSprite;
            guildMembersButton.image.sprite = unselectedButtonSprite;
            guildLeaderboardButton.image.sprite = selectedButtonSprite;
            guildInvitesButton.image.sprite = unselectedButtonSprite;
        }

        /// <summary>
        /// The FTUE trigger is sent whether or not the switch happens. A non-admin gets an error
        /// sound and a one-button popup of localized strings instead, and the current tab stays
        /// open.
        /// </summary>
        public void OnGuildInvitesButton()
        {
            parentGuildView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);

            if (parentGuildView.playerService.IsPlayerGuildAdmin())
            {
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
                guildTasksPanelOrg.Hide();
                leaderboardsPanelOrg.Hide();
                guildMembersPanelOrg.Hide();
                guildInvitesPanelOrg.Show(parentGuildView);

                guildTasksButton.image.sprite = unselectedButtonSprite;
                guildMembersButton.image.sprite = unselectedButtonSprite;
                guildLeaderboardButton.image.sprite = unselectedButtonSprite;
                guildInvitesButton.image.sprite = selectedButtonSprite;
            }
            else
            {
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
                Panel1ChoiceInfo data = new Panel1ChoiceInfo();
                data.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                data.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                data.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.NotGuildAdmin");
                parentGuildView.showPopup1Signal.Dispatch(data);
            }
        }

        /// <summary>
        /// Opens chat only when the game rules enable chat and the player service allows any chat.
        /// Otherwise it returns with no sound.
        /// </summary>
        public void OnGuildChatButton()
        {
            if (!parentGuildView.gameRulesService.IsChatEnabled())
            {
                return;
            }

            if (!parentGuildView.playerService.CanShowAnyChat())
            {
                return;
            }

            ChatViewParams chatParams = new ChatViewParams();
            parentGuildView.showChatViewSignal.Dispatch(chatParams);
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
        }

        /// <summary>
        /// Does nothing when no reward was loaded. Otherwise it raises the server sync popup before
        /// dispatching the claim, and OnClaimQuestConfirmed lowers the popup when the command
        /// reports success.
        /// </summary>
        public void OnTaskClaimButton()
        {
            if (currentQuestTaskReward != null)
            {
                parentGuildView.showServerSyncPopupSignal.Dispatch(true);
                ClaimQuestCommandParams claimQuestParams = new ClaimQuestCommandParams();
                claimQuestParams.finalSuccessCallback = OnClaimQuestConfirmed;
                claimQuestParams.questInfo = currentQuestTaskReward;
                parentGuildView.claimQuestCommandSignal.Dispatch(claimQuestParams);
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            }
        }

        /// <summary>
        /// Success callback of the claim command. The ShowGuildTasks call below fetches the reward
        /// definition again and replaces the stored one.
        /// </summary>
        protected void OnClaimQuestConfirmed(string questID)
        {
            parentGuildView.showServerSyncPopupSignal.Dispatch(false);

            // Show claimed state
            ShowGuildTasks();

            Debug.Log("Just claimed quest " + questID);
        }

        /// <summary>
        /// Does not depend on any loaded reward; it only passes a guild store identifier, with no
        /// second argument, to the shipments view.
        /// </summary>
        public void OnTaskRedeemButton()
        {
            // Open guild store
            ShipmentsViewParams shipmentsParams = new ShipmentsViewParams("store:shipmentsGuild", null);
            parentGuildView.showShipmentsViewSignal.Dispatch(shipmentsParams);
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
        }
    }
}
