/*
 * A Unity view for the inbox screen. It keeps one instantiated row per inbox item id in a
 * dictionary and mirrors the list that the inbox service returns. It also drops rows that vanish
 * from that list, or whose labels fail to populate on a 60-second check. Selecting a row fills the
 * detail pane with the body text and a fixed set of reward slots, and shows either the
 * claim/delete button or the accept/decline invite buttons. Button handlers act on
 * currentSelectedOrg and currentReferencedGuildId, which OnItemSelected sets, so a row must be
 * selected before the claim, decline or accept paths run. Accepting an invite chains: eligibility
 * checks, claim, guild fetch, player update, discarding all guild invites, and a confirmation
 * popup.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Text;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class InboxView : strange.extensions.mediation.impl.View, IGameComponent<NoParams>, HideableGameComponent
    {
        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject]
        public ShowHudNavBackButtonSignal<bool, string> showHudNavBackButtonSignal { get; set; }

        [Inject]
        public InboxService inboxService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject]
        public GameRulesService gameRulesService { get; set; }

        [Inject]
        public GuildRulesService guildRulesService { get; set; }

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public ClaimInboxItemSignal<ClaimInboxItemParams> claimInboxItemSignal { get; set; }

        [Inject]
        public ShowChatViewSignal<ChatViewParams> showChatViewSignal { get; set; }

        [Inject]
        public DiscardInboxItemSignal<InboxItemInfo> discardInboxItemSignal { get; set; }

        [Inject]
        public DiscardAllGuildInvitesSignal<DiscardAllGuildInvitesParams> discardAllGuildInvitesSignal { get; set; }

        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        [Inject]
        public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        [Inject]
        public TimeService timeService { get; set; }

        [Inject]
        public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams > showInventoryItemDetailsPopupViewSignal { get; set; }

        [Inject]
        public ShowDailyRewardsPopupViewSignal showDailyRewardsPopupViewSignal { get; set; }


        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private GameObject contentParent;

        [SerializeField]
        private InboxItemOrg inboxItemOrgPrefab;

        [SerializeField]
        private TMPro.TMP_Text messageLabel;

        /// <summary>
        /// Reward slots for non-card items. Slot i is used together with characterCarouselItems[i],
        /// and the loops take their bounds from this array's length, so the carousel array must
        /// have at least as many entries.
        /// </summary>
        [SerializeField]
        private BattleRewardsItemOrg[] battleRewardsItems;

        /// <summary>
        /// Card and shard slots, paired index for index with battleRewardsItems. Only one of the
        /// two objects at a given index is active at a time.
        /// </summary>
        [SerializeField]
        private CharacterCarouselItem[] characterCarouselItems;

        // Organization under scroll button to identify it's highlight
        private InboxItemOrg currentSelectedOrg = null;
        /// <summary>
        /// Guild id from the selected item's first action attachment when that attachment is a
        /// guild invite. OnItemSelected only overwrites it on another invite, and
        /// OnAcceptInviteSuccess reads it after the claim completes.
        /// </summary>
        private string currentReferencedGuildId = null;

        //List of all organizations
        private Dictionary<string, InboxItemOrg> inboxItemOrgList = new Dictionary<string, InboxItemOrg>();

        [SerializeField]
        private Button claimButton;

        [SerializeField]
        private TMPro.TMP_Text claimButtonLabel;

        [SerializeField]
        private Button acceptInviteButton;

        [SerializeField]
        private Button declineInviteButton;

        /// <summary>
        /// Scratch list shared by Update and BuildInboxView. Rows to remove are gathered here first
        /// because removing entries from inboxItemOrgList while enumerating it would throw.
        /// </summary>
        private List<InboxItemOrg> itemsToCleanUp = new List<InboxItemOrg>();

        /// <summary>
        /// The build runs only while this is zero or less; TryToBuildInboxView is the only place it
        /// is read.
        /// </summary>
        private int responsesToWaitFor = 0;

        /// <summary>
        /// Seconds until the next label refresh pass. Update counts it down, and both Update and
        /// BuildInboxView reset it to 60.
        /// </summary>
        float updateTimer = 0.0f;

        private void Update()
        {
            // Once a minute, every row is asked to repopulate its labels. A row whose
            // PopulateLabels returns false is destroyed and removed, and then the whole view is
            // refreshed.
            updateTimer -= Time.deltaTime;
            if (updateTimer <= 0.0f)
            {
                itemsToCleanUp.Clear();
                // The timer is reset before the pass, so even if the refresh below rebuilds the
                // view, the next check is a full 60 seconds away.
                updateTimer = 60f;
                foreach (KeyValuePair<string, InboxItemOrg> kpv in inboxItemOrgList)
                {
                    if (!kpv.Value.PopulateLabels())
                    {
                        itemsToCleanUp.Add(kpv.Value);
                    }
                }

                if (itemsToCleanUp.Count > 0)
                {
                    foreach (InboxItemOrg item in itemsToCleanUp)
                    {
                        Destroy(item.gameObject);
                        // The dictionary key is looked up from the row's own item id, which is the
                        // key it was added under in BuildInboxView.
                        inboxItemOrgList.Remove(item.GetInboxItemInfo().itemID);
                    }

                    // Rebuilding after removal also re-selects a row, so the detail pane never
                    // keeps showing a destroyed item.
                    OnInboxUpdated();
                }
            }
        }

        public virtual void Init()
        {
            // Destroys every child that is under contentParent at call time. Unity defers Destroy
            // to the end of the frame, so childCount stays stable while the loop runs.
            for (int i = 0; i < contentParent.transform.childCount; ++i)
            {
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }
        }

        public void OnChatButton()
        {
            // Both gates must pass before the chat view is opened. Chat must be enabled in the
            // game rules and the player must be allowed to see some chat.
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

        public void OnInboxUpdated()
        {
            RefreshInboxView();
        }

        public void Show(NoParams ignored)
        {
            gameObject.SetActive(true);
            // Asks the HUD to show its back button with the title key "Inbox";
            // OnNavBackButtonTriggered handles the press.
            showHudNavBackButtonSignal.Dispatch(true, "Inbox");
            RefreshInboxView();
            // The FTUE trigger is sent after the view is built, so any tutorial step reacting to
            // navigation sees the populated inbox.
            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void RefreshInboxView()
        {
            // All three action buttons start hidden. OnItemSelected turns the right ones back on
            // for a selected row. With an empty inbox it is called with null and they stay hidden.
            claimButton.gameObject.SetActive(false);
            acceptInviteButton.gameObject.SetActive(false);
            declineInviteButton.gameObject.SetActive(false);
            TryToBuildInboxView();
        }

        public void TryToBuildInboxView()
        {
            // Gate for the build. It proceeds only when responsesToWaitFor is zero or below.
            if (responsesToWaitFor <= 0)
            {
                BuildInboxView();
            }
        }

        public void BuildInboxView()
        {
            // Two passes follow. The first adds rows for ids not yet shown, and the second removes
            // rows whose ids are no longer in the service list. Rows for ids already present are
            // left as they are and are not repopulated.
            ReadOnlyCollection<InboxItemInfo> inboxItems = inboxService.GetInboxItems();

            //INSTANTIATE
            foreach (var iii in inboxItems)
            {
                InboxItemInfo itemInfo = iii;
                if (!inboxItemOrgList.ContainsKey(itemInfo.itemID))
                {
                    // Items already past their expiry in UTC never get a row. This check applies
                    // only when creating rows, so a row made before expiry stays until another
                    // path removes it.
                    if (itemInfo.dateExpires.HasValue && itemInfo.dateExpires.Value <= System.DateTime.UtcNow)
                    {
                        continue;
                    }

                    //Instantiate prefab as child of contentparent
                    InboxItemOrg itemOrg = Instantiate(inboxItemOrgPrefab);
                    itemOrg.transform.SetParent(contentParent.transform);
                    // The scale is reset after parenting under the layout, so the row keeps its
                    // prefab size regardless of the parent's scale.
                    itemOrg.transform.localScale = Vector3.one;

			        itemOrg.PopulateFromInboxItem(itemInfo, timeService);
                    // A press on the row routes to OnItemSelected with that row, which makes it
                    // the current selection.
                    itemOrg.onButtonPressed = OnItemSelected;

                    inboxItemOrgList.Add(itemInfo.itemID, itemOrg);
                }
			}

            // CLEAN UP OLD ONES
            itemsToCleanUp.Clear();
            // Linear scan of the service list for each shown row. For example, 5 rows against 4
            // items gives at most 20 id comparisons, and the row whose id matches none of the 4 is
            // queued for removal.
            foreach (KeyValuePair<string, InboxItemOrg> kpv in inboxItemOrgList)
            {
                bool found = false;
                foreach (var iii in inboxItems)
                {
                    InboxItemInfo itemInfo = iii;
                    if (itemInfo.itemID.Equals(kpv.Key))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    itemsToCleanUp.Add(kpv.Value);
                }
            }
            if (itemsToCleanUp.Count > 0)
            {
                foreach (InboxItemOrg item in itemsToCleanUp)
                {
                    Destroy(item.gameObject);
                    inboxItemOrgList.Remove(item.GetInboxItemInfo().itemID);
                }
            }

            // In Unity's ScrollRect, 1 is the top of the vertical range, so each rebuild scrolls
            // back to the start of the list.
            scrollRect.verticalNormalizedPosition = 1.0f;

            if (inboxItemOrgList.Count > 0)
            {
                // Every rebuild selects the first entry the dictionary enumerates, so any previous
                // selection is replaced.
                OnItemSelected(inboxItemOrgList.First().Value);
            }
            else
            {
                OnItemSelected(null);
            }

            updateTimer = 60f;
        }

        public void OnItemSelected(InboxItemOrg selectedOrg)
        {
            if (selectedOrg != null)
            {
                // All highlights are cleared first, and only the chosen row is highlighted at the
                // end. This keeps exactly one row marked.
                foreach (KeyValuePair<string, InboxItemOrg> kpv in inboxItemOrgList)
                {
                    kpv.Value.ShowHighlight(false);
                }

			    InboxItemInfo itemInfo = selectedOrg.GetInboxItemInfo();
                // The body text comes from the item's localization key, filled with its
                // parameters.
                messageLabel.text = LocalizationManager.GetInstance().GetString(itemInfo.bodyTextLocKey, itemInfo.bodyTextLocParams);
               
                bool acceptInviteVisible = false;

                // Only the first action attachment is examined. A guild invite there switches the
                // pane to invite mode and records the guild id for the accept flow.
                if (itemInfo.actionAttachments.Count > 0)
                {
                    InboxActionAttachmentInfo attachmentInfo = itemInfo.actionAttachments[0];
                    if (attachmentInfo.actionType == InboxActionAttachmentType.GUILD_INVITE)
                    {
                        acceptInviteVisible = true;
                        currentReferencedGuildId = attachmentInfo.actionParams["guildID"];
                    }
                }

                if (acceptInviteVisible)
                {
                    acceptInviteButton.gameObject.SetActive(true);
                    declineInviteButton.gameObject.SetActive(true);
                    claimButton.gameObject.SetActive(false);

                    // In invite mode every reward slot is hidden, since an invite shows no
                    // rewards.
                    for (int i = 0; i < battleRewardsItems.Length; ++i)
                    {
                        characterCarouselItems[i].gameObject.SetActive(false);
                        battleRewardsItems[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    //Attachments
                    bool claimButtonVisible = false;


                    int spawnedItems = 0;
                    // Item attachments fill slots first, then card attachments, until all
                    // battleRewardsItems.Length slots are used. Anything beyond that is not
                    // displayed. For example, with 3 slots, 2 item attachments and 2 card ids,
                    // slots 0–1 show the items, slot 2 shows the first card, and the second card
                    // is not shown.
                    foreach (InventoryInfo item in itemInfo.attachments)
                    {
                        if (spawnedItems < battleRewardsItems.Length)
                        {
                            if (MonocleGameConstants.ItemIsCard(item.itemName) || MonocleGameConstants.ItemIsShard(item.itemName))
                            {
                                characterCarouselItems[spawnedItems].gameObject.SetActive(true);
                                battleRewardsItems[spawnedItems].gameObject.SetActive(false);
                                
									// The card id is the second ':'-separated segment of the item
									// name. It is used both to look up the card definition and to
									// rebuild the card or shard item name for the details popup.
									string[] split = item.itemName.Split(':');
                                string cardID = split[1];

                                CardDefinitionInfo cardDefInfo = cardDefinitionService.GetCardDefinition(cardID);
                                characterCarouselItems[spawnedItems].SetCardStateInfo(assetsMgtService, 
                                    cardRulesService, 
                                    equipmentRulesService, 
                                    cardDefInfo,
                                    null,
                                    0,
                                    MonocleGameConstants.ItemIsShard(item.itemName),
                                    true, //UNLOCK!
                                    false);
                                // The slots are reused from one selection to the next. Without
                                // clearing the old listeners, a click would also open the details
                                // of items shown before.
                                characterCarouselItems[spawnedItems].button.onClick.RemoveAllListeners();
                                if (MonocleGameConstants.ItemIsCard(item.itemName))
                                {
                                    characterCarouselItems[spawnedItems].button.onClick.AddListener(() => {
                                        OnRewardIconButton(MonocleGameConstants.GetCardItemName(cardID));
                                    });
                                }
                                else
                                {
                                    characterCarouselItems[spawnedItems].button.onClick.AddListener(() => {
                                        OnRewardIconButton(MonocleGameConstants.GetShardItemName(cardID));
                                    });
                                    // Only shards show a quantity on the card slot; whole cards
                                    // show none.
                                    characterCarouselItems[spawnedItems].SetDetailText(item.itemQuantity.ToString());
                                }
                                
                            }
                            else
                            {
                                characterCarouselItems[spawnedItems].gameObject.SetActive(false);
                                battleRewardsItems[spawnedItems].gameObject.SetActive(true);
                                // Non-card items use the generic reward slot, which is given the
                                // item's own name and quantity and opens the details popup through
                                // OnRewardIconButton.
                                battleRewardsItems[spawnedItems].Populate(assetsMgtService, playerService, item.itemName, item.itemQuantity, OnRewardIconButton, null);
                            }


                            claimButtonVisible = true;

                            spawnedItems++;
                        }
                    }

                    foreach (string cardID in itemInfo.cardAttachments)
                    {
                        if (spawnedItems < battleRewardsItems.Length)
                        {
                            // Card attachments are bare card ids. They always display as whole
                            // cards (shard flag false), and their click opens the card item's
                            // details.
                            characterCarouselItems[spawnedItems].gameObject.SetActive(true);
                            battleRewardsItems[spawnedItems].gameObject.SetActive(false);
                            CardDefinitionInfo cardDefInfo = cardDefinitionService.GetCardDefinition(cardID);
                            characterCarouselItems[spawnedItems].SetCardStateInfo(assetsMgtService,
                                    cardRulesService,
                                    equipmentRulesService,
                                    cardDefInfo,
                                    null,
                                    0,
                                    false,
                                    true,//UNLOCK!
                                    false);
                            characterCarouselItems[spawnedItems].button.onClick.RemoveAllListeners();
                            characterCarouselItems[spawnedItems].button.onClick.AddListener(() => {
                                    OnRewardIconButton(MonocleGameConstants.GetCardItemName(cardID));
                                });

                            claimButtonVisible = true;

                            spawnedItems++;
                        }
                    }

                    // Continues from the first unused slot and hides the rest, so slots filled for
                    // an earlier selection do not linger.
                    for (; spawnedItems < battleRewardsItems.Length; ++spawnedItems)
                    {
                        battleRewardsItems[spawnedItems].gameObject.SetActive(false);
                        characterCarouselItems[spawnedItems].gameObject.SetActive(false);
                    }



                    // The claim button is always shown for non-invite items. It reads Claim when
                    // at least one reward slot was filled, and Delete otherwise. Both labels
                    // dispatch the same claim signal in OnClaimButton.
                    claimButton.gameObject.SetActive(true);
                    if (claimButtonVisible)
                    {
                        claimButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Claim");
                    }
                    else
                    {
                        claimButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Delete");
                    }
                    acceptInviteButton.gameObject.SetActive(false);
                    declineInviteButton.gameObject.SetActive(false);
                }

                selectedOrg.ShowHighlight(true);
                currentSelectedOrg = selectedOrg;
            }
            else
            {
                // With nothing selected, the text and every slot are cleared. Button visibility is
                // left to whatever RefreshInboxView set, which is hidden.
                messageLabel.text = string.Empty;
                for (int i = 0; i < battleRewardsItems.Length; ++i)
                {
                    battleRewardsItems[i].gameObject.SetActive(false);
                    characterCarouselItems[i].gameObject.SetActive(false);
                }
            }
        }

        public void OnRewardIconButton(string itemName)
        {
            ShowInventoryItemDetailsParams showItemDetailsParams = new ShowInventoryItemDetailsParams();
            // The item name is passed directly as the details popup's item id.
            showItemDetailsParams.itemId = itemName;

            showInventoryItemDetailsPopupViewSignal.Dispatch(showItemDetailsParams);
        }

        public void OnAcceptInviteButton()
        {
            Debug.Log("OnAcceptInviteButton");

            // Checks run in order and only the first match acts. A guild owner is blocked, then a
            // player below the guild rules' minimum level is blocked with that level in the
            // message. A member of another guild must confirm switching, and anyone else claims
            // the invite at once.
            if (playerService.IsGuildOwner())
            {
                Panel1ChoiceInfo chooserInfo = new Panel1ChoiceInfo();
                chooserInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                chooserInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildMustDisband");
                chooserInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                showPopup1Signal.Dispatch(chooserInfo);
            }
            else if (playerService.GetPlayerLevel() < guildRulesService.GetMinPlayerLevel())
            {
                Panel1ChoiceInfo chooserInfo = new Panel1ChoiceInfo();
                chooserInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                chooserInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.NotHighEnoughLevelBody", new List<string> {guildRulesService.GetMinPlayerLevel().ToString() });
                chooserInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                showPopup1Signal.Dispatch(chooserInfo);
            }
            else if (playerService.HasGuild())
            {
                Panel2ChoiceInfo chooserInfo = new Panel2ChoiceInfo();
                chooserInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.ConfirmSwitchGuildsBody");
                chooserInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.ConfirmSwitchGuildsTitle");
                // Only the second option continues to the claim. Any other choice on the popup
                // leaves the invite untouched.
                chooserInfo.option2ButtonCallback = ClaimInboxInvite;
                chooserInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                showPopup2Signal.Dispatch(chooserInfo);
            }
            else
            {
                ClaimInboxInvite();
            }


            
        }

        private void ClaimInboxInvite()
        {
            // Cached chat messages are cleared before the claim, so chat from the previous guild
            // is not shown after joining the new one.
            playerService.ClearLastChatMessages();
            ClaimInboxItemParams claimInboxItemParams = new ClaimInboxItemParams
            {
                inboxItemInfo = currentSelectedOrg.GetInboxItemInfo(),
                successCallback = OnAcceptInviteSuccess,
                failureCallback = OnAcceptInviteFailure
            };

            claimInboxItemSignal.Dispatch(claimInboxItemParams);

        }

        public void OnAcceptInviteSuccess()
        {
            showServerSyncPopupSignal.Dispatch(true);
            // After the claim succeeds, the joined guild is fetched by the id recorded at
            // selection. The sync popup is shown for the request and hidden on both the success
            // and the error path.
            serverService.GetServerManager().GetGuild(currentReferencedGuildId, response =>
                {
                    showServerSyncPopupSignal.Dispatch(false);
                    playerService.UpdateGuildInfo(response.guild);
                    DiscardAllGuildInvitesParams discardAllGuildInvitesParams = new DiscardAllGuildInvitesParams();
                    discardAllGuildInvitesParams.callback = OnPopulateGuildSuccess;
                    // With the player's guild info updated, all remaining guild invites are
                    // discarded. The welcome popup is shown only once that discard reports back
                    // through OnPopulateGuildSuccess.
                    discardAllGuildInvitesSignal.Dispatch(discardAllGuildInvitesParams);

                    AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Guild_Join);
                },
                (httpError, errorResponse) =>
                {
                    // A failed guild fetch only hides the sync popup and shows no message.
                    showServerSyncPopupSignal.Dispatch(false);
                }
                );
        }

        public void OnPopulateGuildSuccess()
        {
            Panel1ChoiceInfo chooserInfo = new Panel1ChoiceInfo();
            chooserInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            chooserInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.NewMemberBody");
            chooserInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.NewMemberTitle");
            showPopup1Signal.Dispatch(chooserInfo);
        }

        public void OnAcceptInviteFailure(string error)
        {
            Panel1ChoiceInfo chooserInfo = new Panel1ChoiceInfo();
            chooserInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
            chooserInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");

            // Three known server error codes map to localized messages. Any other error string is
            // shown to the player as it is.
            switch (error)
            {
                case "GUILD_DISBANDED":
                    chooserInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildDisbanded");
                    break;
                case "GUILD_INVITE_REVOKED":
                    chooserInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.InviteRevoked");
                    break;
                case "GUILD_FULL":
                    chooserInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildIsFull");
                    break;
                default:
                    chooserInfo.descriptionText = error;
                    break;
            }

            showPopup1Signal.Dispatch(chooserInfo);
        }

        public void OnDailyRewardsButton()
        {
            Debug.Log("OnDailyRewardsButton");
            showDailyRewardsPopupViewSignal.Dispatch();
        }

        public void OnNewsButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            string url = gameRulesService.GetNewsUrl();
            // The click sound plays even when no URL is configured; an empty or null URL opens
            // nothing.
            if (!string.IsNullOrEmpty(url))
                Application.OpenURL(url);
        }

        public void OnForumButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            string url = gameRulesService.GetForumUrl();
            if (!string.IsNullOrEmpty(url))
                Application.OpenURL(url);
        }

        public void OnDeclineInviteButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            Debug.Log("OnDeclineInviteButton");
            // Declining discards the selected invite item through the discard signal. It does not
            // touch currentReferencedGuildId.
            InboxItemInfo itemInfo = currentSelectedOrg.GetInboxItemInfo();
            //Call decline invite

            discardInboxItemSignal.Dispatch(itemInfo);
        }

        public void OnClaimButton()
        {
            if (currentSelectedOrg != null)
            {
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
                InboxItemInfo itemInfo = currentSelectedOrg.GetInboxItemInfo();

                // Expiry is checked again at claim time, because a row can outlive its expiry
                // between refreshes. An expired item shows an error popup and is not claimed.
                if (itemInfo.dateExpires != null && itemInfo.dateExpires.Value <= System.DateTime.UtcNow)
                {
                    Panel1ChoiceInfo chooserInfo = new Panel1ChoiceInfo();
                    chooserInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    chooserInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Inbox.MessageExpired");
                    chooserInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                    showPopup1Signal.Dispatch(chooserInfo);
                    return;
                }

                // Unlike the invite claim, no success or failure callbacks are supplied here.
                ClaimInboxItemParams claimInboxItemParams = new ClaimInboxItemParams
                {
                    inboxItemInfo = currentSelectedOrg.GetInboxItemInfo()
                };

                claimInboxItemSignal.Dispatch(claimInboxItemParams);
            }
        }

        public bool OnNavBackButtonTriggered()
        {
            // Back navigation hides the view and returns true.
            Hide();
            return true;
        }
    }
}
