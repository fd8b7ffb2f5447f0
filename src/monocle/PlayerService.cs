/*
 * Keeps the client's copy of one player's state in step with server responses: profile, cards,
 * inventory, missions, quests, guild, island PvP data and purchase counts. It also answers the
 * game's rule questions against that state. Player data is read and written through the one
 * DefaultPlayerModel held in defaultPlayerModel, while injected services supply definitions and
 * rules. PopulateFromServerResponse does a full reload, and the other Populate, Update and Add
 * methods apply partial deltas. Local inventory changes are recorded by Guid until
 * ValidateLocalInventoryChanges checks the server's answer. Energy, attempt tickets and free
 * tickets are computed on read from stored quantities, recharge times and timeService.s.time, and
 * the badge methods count what needs the player's attention.
 */
using System;
using jalvabex.prirovex.monocle.server;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.server.chat.protocol;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using System.Linq;
using System.Collections.ObjectModel;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Purchasing;

namespace jalvabex.prirovex.monocle
{
    public class PlayerService
    {
        /// <summary>
        /// Newest guild and guild-admin chat message seen per channel. Only OnChatMessageReceived
        /// adds entries, and only under the Guild and GuildAdmin keys. ClearLastChatMessages
        /// empties it.
        /// </summary>
        private Dictionary<ChatViewModes, ChatServerMessage> lastChatMessages = new Dictionary<ChatViewModes, ChatServerMessage>();

        /// <summary>
        /// Concrete model behind playerModel. Nearly every method dereferences it without a check,
        /// so injection must finish before any other member is used.
        /// </summary>
        private DefaultPlayerModel defaultPlayerModel;

        // service injections.
        [Inject]
        public IPlayerModel playerModel
        {
            get
            {
                return defaultPlayerModel;
            }
            set
            {
                // The cast means the injection container must bind a DefaultPlayerModel here; any
                // other IPlayerModel throws InvalidCastException when it is assigned.
                defaultPlayerModel = (DefaultPlayerModel)value;
            }
        }

        [Inject]
        public PlayerRulesService playerRulesService { get; set; }

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public QuestDefinitionService questDefinitionService { get; set; }

        [Inject]
        public StoreDefinitionService storeDefinitionService { get; set; }

        [Inject]
        public StorePurchasingService storePurchasingService { get; set; }

        [Inject]
        public QuestRulesService questRulesService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public GameConfigurationService gameConfigurationService { get; set; }

        [Inject]
        public CampaignsService campaignService { get; set; }

        [Inject]
        public QuestsUpdatedSignal questsUpdatedSignal { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject]
        public PvPRulesService pvPRulesService { get; set; }

        [Inject]
        public TimeService timeService { get; set; }

        [Inject]
        public NotificationsService notificationsService { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public NotificationRegistrationCompletedSignal notificationRegistrationCompletedSignal { get; set; }

        [Inject]
        public PvpIslandChangedSignal pvpIslandChangedSignal { get; set; }

        [Inject]
        public GuildStateChangedSignal guildStateChangedSignal { get; set; }

        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        [Inject]
        public EventDefinitionsService eventDefinitionsService { get; set; }

        [Inject]
        public SetRulesService setRulesService { get; set; }

        [Inject]
        public IslandPvPRulesService islandPvpRulesService { get; set; }

        [Inject]
        public ChatMessageReceivedSignal chatMessageReceivedSignal { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        [Inject]
        public GetPvpActivityLogSignal<GetPvpActivityLogParams> getPvpActivityLogSignal { get; set; }

        [Inject]
        public NativePlatformAuthService nativePlatformAuthService { get; set; }

        #region PostConstruct

        /// <summary>
        /// Runs once after injection. It creates a GameObject carrying ApplicationPausedListener so
        /// that pause events reach HandleApplicationWillPause. It also subscribes to the push-token
        /// signal and the incoming-chat signal.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            GameObject pauseObject = new GameObject("PauseListener");
            pauseListener = pauseObject.AddComponent<ApplicationPausedListener>();
            pauseListener.onApplicationWillPause += new ApplicationPausedListener.OnApplicationWillPause(HandleApplicationWillPause);

            notificationRegistrationCompletedSignal.AddListener(OnNotificationRegistrationCompleted);
            chatMessageReceivedSignal.AddListener(OnChatMessageReceived);
        }

        #endregion PostConstruct

        /// <summary>
        /// Before the app pauses, schedules local notifications for full energy, the next free
        /// energy quest, the next free pack-store item and unclaimed quests. Each delay is the
        /// target time minus timeService.s.time, truncated to whole seconds. Nothing is scheduled
        /// until localization is initialized, because every title and text comes from
        /// LocalizationManager.
        /// </summary>
        void HandleApplicationWillPause()
        {
            if (LocalizationManager.GetInstance().Initialized)
            {

                // GetEnergyIsFullAtTime gives null when energy is already full or the estimate is
                // not in the future, so the subtraction below only ever sees a later time.
                DateTime? energyIsFullAtTime = GetEnergyIsFullAtTime();
                if (energyIsFullAtTime.HasValue)
                {
                    Debug.LogFormat("PlayerService *** scheduling energy full notification for {0}", energyIsFullAtTime);
                    notificationsService.localNotificationsManager.ScheduleNotification("notes:full_energy",
                                                                       LocalizationManager.GetInstance().GetString("kLang_Notifications.EnergyFull.Title"),
                                                                       LocalizationManager.GetInstance().GetString("kLang_Notifications.EnergyFull.Text"),
                                                                       (int)(energyIsFullAtTime - timeService.s.time).Value.TotalSeconds);
                }

                DateTime? energySocialAtTime = GetNextFreeEnergyQuestTime();
                if (energySocialAtTime.HasValue)
                {
                    Debug.LogFormat("PlayerService *** scheduling free energy quest notification for {0}", energySocialAtTime);
                    notificationsService.localNotificationsManager.ScheduleNotification("notes:free_energy",
                                                                       LocalizationManager.GetInstance().GetString("kLang_Notifications.FreeEnergyAvailable.Title"),
                                                                       LocalizationManager.GetInstance().GetString("kLang_Notifications.FreeEnergyAvailable.Text"),
                                                                       (int)(energySocialAtTime - timeService.s.time).Value.TotalSeconds);
                }

                DateTime? storeItemAtTime = GetNextFreeStoreItemAtTime();
                if (storeItemAtTime.HasValue)
                {
                    Debug.LogFormat("PlayerService *** scheduling free store item notification for {0}", storeItemAtTime);
                    notificationsService.localNotificationsManager.ScheduleNotification("notes:free_store_item",
                                                                       LocalizationManager.GetInstance().GetString("kLang_Notifications.FreeBasicDiscAvailable.Title"),
                                                                       LocalizationManager.GetInstance().GetString("kLang_Notifications.FreeBasicDiscAvailable.Text"),
                                                                       (int)(storeItemAtTime - timeService.s.time).Value.TotalSeconds);
                }

                // The claim reminder uses a fixed 3600-second delay. It is scheduled only when
                // more than one hour remains before the daily reset from
                // GetTimeLeftTillNextReset(24, 0). Example: 40 minutes left gives no reminder.
                if (GetQuestBadgeValue() > 0)
                {
                    TimeSpan timeUntilNextDailyReset = timeService.GetTimeLeftTillNextReset(24, 0);
                    DateTime nag = timeService.s.time.AddHours(1);

                    if (timeUntilNextDailyReset.TotalHours > 1)
                    {
                        Debug.LogFormat("PlayerService *** scheduling quest claim notification for {0}", nag);
                        notificationsService.localNotificationsManager.ScheduleNotification("notes:claimable_quest",
                                                                           LocalizationManager.GetInstance().GetString("kLang_Notifications.UnclaimedQuest.Title"),
                                                                           LocalizationManager.GetInstance().GetString("kLang_Notifications.UnclaimedQuest.Text"),
                                                                           3600);
                    }
                }
            }
        }

        /// <summary>
        /// Only starts push registration. The token arrives later through
        /// notificationRegistrationCompletedSignal and is handled by
        /// OnNotificationRegistrationCompleted.
        /// </summary>
        public void RegisterForNotifications()
        {
            Debug.Log("PlayerService RegisterForNotifications");
            notificationsService.pushNotificationsManager.RegisterForPushNotifications();
        }

        /// <summary>
        /// True exactly when the push manager does not yet report itself as registered.
        /// </summary>
        public bool CanUserEnableNotifications()
        {
            if (notificationsService.pushNotificationsManager.IsRegistered())
            {
                Debug.Log("[MainMenuView] PNS reports already registered");
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null token is ignored. Otherwise the token goes to the server and to analytics, and
        /// the server's outcome is only logged by the two callbacks below.
        /// </summary>
        void OnNotificationRegistrationCompleted(string token)
        {
            if (token != null)
            {
                Debug.Log("Got push token, sending to server...");
                serverService.GetServerManager().RegisterGooglePushToken(token, OnNotificationRegistrationSuccess, OnNotificationRegistrationError);
                analyticsService.UpdatePushToken(token);
            }
        }

        private void OnNotificationRegistrationSuccess()
        {
            Debug.Log("Notification registration completed");
        }

        private void OnNotificationRegistrationError(string httpError, ErrorResponse errorResponse)
        {
            Debug.LogError("Notification registration with server failed (" + httpError + "): " + errorResponse.code + " " + errorResponse.message);
        }

        /// <summary>
        /// Full reload from a player response. Inventory and the card list are replaced with new
        /// collections, while missions and quests are cleared and refilled in place. Pending local
        /// changes and missed-chat counters are reset, so anything applied locally beforehand is
        /// discarded. Cards are rebuilt through CreateCardStateInfoFromCard, which needs card
        /// definitions already loaded.
        /// </summary>
        public void PopulateFromServerResponse(GetPlayerResponse response)
        {
            // reset all stateful info
            defaultPlayerModel.inventory = new Dictionary<string, InventoryStateInfo>();

            //set the base data that isn't stateful
            defaultPlayerModel.playerInfo.id = response.id;
            defaultPlayerModel.playerInfo.name = response.name;
            defaultPlayerModel.playerInfo.friendCode = response.friendCode;
            defaultPlayerModel.playerInfo.level = response.level;
            defaultPlayerModel.playerInfo.isRegisteredForIslandPvP = response.isRegisteredForIslandPvP;
            defaultPlayerModel.playerInfo.currentBattle = response.currentBattle;
            defaultPlayerModel.priorSquads = response.priorSquads;

            // make sure we have a consistant card list
            defaultPlayerModel.cardsList = new List<CardStateInfo>();
            foreach (var card in response.cards)
            {
                var newCard = CreateCardStateInfoFromCard(card);
                defaultPlayerModel.cardsList.Add(newCard);
            }

            // Tier and shard are applied only when both are present. Otherwise the previous island
            // PvP tier, shard and version stay, and pvpIslandChangedSignal is not dispatched.
            if (response.islandPvpTierNumber != null)
            {
                if (response.islandPvpShardID != null)
                {
                    SetPlayerIslandPvPTierAndShard(response.islandPvpTierNumber.Value, response.islandPvpShardID.Value, response.islandPvpTierVersion);
                }
            }

            // Dispatches guildStateChangedSignal on every full load, even when the guild has not
            // changed.
            UpdateGuildInfo(response.guild);

            //Define any non-stateful variables that need to be uploaded by server here:
            defaultPlayerModel.dailyPurchaseCounts = response.dailyPurchaseCounts;
            defaultPlayerModel.lastDailyPurchaseCountResetDate = response.lastDailyPurchaseCountResetDate;

            defaultPlayerModel.lifetimePurchaseCounts = response.lifetimePurchaseCounts;

            defaultPlayerModel.numDailyRewardsClaimed = response.numDailyRewardsClaimed;
            defaultPlayerModel.lastDailyRewardClaimedDate = response.lastDailyRewardClaimedDate;

            defaultPlayerModel.dailyQuestPlayerLevel = response.dailyQuestPlayerLevel;
            defaultPlayerModel.dailyQuestPlayerLevelLastReset = response.dailyQuestPlayerLevelLastReset;

            // make sure we have a consistant inventory
            SetInventoryItemValues(response.inventory);

            // Inventory was emptied at the top, so SetInventoryItemValues above only inserts
            // entries on this path. AddQuests also reports completed quests with native
            // achievement ids.
            AddMissions(response.missions);
            AddQuests(response.quests);

            ftueManagerService.SetPlayerFtueProgress(response.ftueProgress);

            setRulesService.UpdateSetNamesForTerritories(response.islandSetsByTerritory);

            // The server manager handlers are attached only on the first load, guarded by
            // initialized, so later reloads don't subscribe them again. Inline quest inventory
            // goes through SetInventoryItemValues, which overwrites quantities.
            if (!initialized)
            {
                initialized = true;
                serverService.GetServerManager().OnQuestsUpdatesAvailable += new ServerManager.QuestsUpdatesAvailableHandler(OnQuestsUpdatesAvailable);
                serverService.GetServerManager().OnQuestInlineInventory += SetInventoryItemValues;
            }

            // Pending local changes are dropped here. A later ValidateLocalInventoryChanges call
            // for one of their Guids will only log that the Guid was not found.
            localChangesList.Clear();


            missedGuildAdminMessages = 0;
            missedGuildMessages = 0;

            // Bound-account flags are recomputed from boundAccounts on each load; a provider
            // missing from the list clears its flag.
            defaultPlayerModel.isBoundToFacebook = response.boundAccounts.Contains(AuthResponse.ExternalIdProvier.FACEBOOK);
            defaultPlayerModel.isBoundToGameCenter = response.boundAccounts.Contains(AuthResponse.ExternalIdProvier.GAME_CENTER);
            defaultPlayerModel.isBoundToGPGS = response.boundAccounts.Contains(AuthResponse.ExternalIdProvier.GOOGLE_PLAY);
        }

        /// <summary>
        /// Builds card state from server card data plus the card's definition. The level comes from
        /// the card's XP through cardRulesService, and the stat modifiers come from its equipment
        /// under the definition's equipment progression id.
        /// </summary>
        CardStateInfo CreateCardStateInfoFromCard(CardInfo card)
        {
            CardStateInfo cardState = new CardStateInfo();
            CardDefinitionInfo definition = cardDefinitionService.GetCardDefinition(card.cardID);

            var statModifweirs = equipmentRulesService.GetStatModifersFromEquipment(card, definition.equipmentProgressionDefID);
            cardState.PopulateFromCardInfo(card, definition, cardRulesService.GetLevelForXP(card.xp), statModifweirs);
            return cardState;
        }

        /// <summary>
        /// Set by the first PopulateFromServerResponse so that the server manager handlers are
        /// attached once.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Holds the pause component created in PostConstruct.
        /// </summary>
        private ApplicationPausedListener pauseListener;

        /// <summary>
        /// Applies a local change at once by adding its deltas to inventory, then stores it under
        /// changeGuid until ValidateLocalInventoryChanges compares it with the server's grant.
        /// Dictionary.Add throws if the same Guid is recorded twice before validation.
        /// </summary>
        public void AddInventoryItemsToPlayerInventoryLocal(Guid changeGuid, PlayerModelChangesLocal localChanges)
        {
            AddInventoryItemsToPlayerInventory(localChanges.GetInventoryDeltas());
            localChangesList.Add(changeGuid, localChanges);
        }

        /// <summary>
        /// Checks a server grant against the local change recorded under changeGuid. Each awarded
        /// card is first appended to the caller's serverResponseItemsList as a card item of
        /// quantity 1. Every server item must match a local delta by name and quantity, or an error
        /// is logged; local deltas missing from the server list are not reported. The record is
        /// removed either way, and inventory is not corrected here. Example: server Gold 100
        /// against local Gold 80 logs a mismatch.
        /// </summary>
        public void ValidateLocalInventoryChanges(Guid changeGuid, List<InventoryInfo> serverResponseItemsList, List<CardInfo> serverResponseCardsList = null)
        {
            // Cards are never an issue to resolve, since you can get 0 shards but still get a card
            // Multiplayer problems can make it appear that we granted a card when we really granted shards
            // but either way we granted the card, so consider cards that come from the server already resolved
            if (serverResponseCardsList != null)
            {
                foreach (CardInfo card in serverResponseCardsList)
                {
                    InventoryInfo item = new InventoryInfo();
                    item.itemName = MonocleGameConstants.GetCardItemName(card.cardID);
                    item.itemQuantity = 1;

                    serverResponseItemsList.Add(item);
                }
            }

            if (localChangesList.ContainsKey(changeGuid))
            {
                PlayerModelChangesLocal localChanges = localChangesList[changeGuid];

                foreach (InventoryInfo serverItem in serverResponseItemsList)
                {
                    bool found = false;
                    foreach (InventoryInfo localItem in localChanges.GetInventoryDeltas())
                    {
                        if (serverItem.itemName.Equals(localItem.itemName))
                        {
                            found = true;
                            if (serverItem.itemQuantity != localItem.itemQuantity)
                            {
                                Debug.LogError("Quantity does not match for localChangesList item:" + serverItem.itemName);
                            }
                        }
                    }
                    if (!found)
                    {
                        Debug.LogError("Failed to find change for localChangesList item:" + serverItem.itemName);
                    }
                }
                localChangesList.Remove(changeGuid);
            }
            else
            {
                Debug.LogError("Failed to find changeGuid in localChangesList");
            }
        }

		/// <summary>
		/// False only when the player has no guild and is not registered for island PvP.
		/// </summary>
		public bool CanShowAnyChat()
		{
			if (!HasGuild() && !IsPlayerRegisteredForIslandPvP())
			{
				return false;
			}

			return true;
		}

        public void ClearMissedGuildAdminBadges()
        {
            missedGuildAdminMessages = 0;
        }

        public void ClearMissedGuildBadges()
        {
            missedGuildMessages = 0;
        }

        /// <summary>
        /// The channel kind comes from the name prefix: "guildMembers_" maps to Guild,
        /// "guildAdmins_" to GuildAdmin, and anything else is ignored. A message is kept and
        /// counted only when it is the first one for its channel or strictly newer by timestamp.
        /// Duplicates and older, out-of-order messages therefore never raise the missed counters.
        /// </summary>
        public void OnChatMessageReceived(ChatServerMessage message)
        {
            if (message == null || message.channel == null)
            {
                Debug.LogWarning("[PlayerService] OnChatMessageReceived - received null message or message with null channel");
                return;
            }

            ChatViewModes channel = ChatViewModes.Invalid;

            if (message.channel.StartsWith("guildMembers_"))
            {
                channel = ChatViewModes.Guild;
            }
            else if (message.channel.StartsWith("guildAdmins_"))
            {
                channel = ChatViewModes.GuildAdmin;
            }

            if (channel != ChatViewModes.Invalid)
            {
                if (!lastChatMessages.ContainsKey(channel))
                {
                    lastChatMessages.Add(channel, message);
                    IncrementMissedChatMessageCounter(message);
                }
                else if (lastChatMessages[channel].timestamp < message.timestamp)
                {
                    lastChatMessages[channel] = message;
                    IncrementMissedChatMessageCounter(message);
                }
            }
        }

        /// <summary>
        /// Counts a message as missed only when lastUsedChatViewMode is not its channel.
        /// SetLastUsedChatChannel zeroes the matching counter.
        /// </summary>
        private void IncrementMissedChatMessageCounter(ChatServerMessage message)
        {
            if (message.channel.StartsWith("guildMembers_"))
            {
                if (lastUsedChatViewMode != ChatViewModes.Guild)
                {
                    missedGuildMessages++;
                }
            }
            else if (message.channel.StartsWith("guildAdmins_"))
            {
                if (lastUsedChatViewMode != ChatViewModes.GuildAdmin)
                {
                    missedGuildAdminMessages++;
                }
            }
        }

        /// <summary>
        /// Keeps only the newest entry by timestamp. When the entry changes, it stamps
        /// lastPvpActivityLogUpdate, so RefreshPvpActivityLog waits a full interval before polling
        /// again.
        /// </summary>
        public void OnNewPvpLogEntry(PvpActivityLogEntryInfo entry)
        {
            if (lastPvpLogEntry == null || lastPvpLogEntry.timestamp < entry.timestamp)
            {
                lastPvpActivityLogUpdate = timeService.s.time;
                lastPvpLogEntry = entry;
            }
        }

        public PvpActivityLogEntryInfo GetLastPvpLogEntry()
        {
            return lastPvpLogEntry;
        }

        /// <summary>
        /// Dispatches getPvpActivityLogSignal once more than the configured interval has passed
        /// since lastPvpActivityLogUpdate; a non-positive interval disables polling. Example: with
        /// an interval of 60, 61 seconds elapsed polls and restarts the timer, but exactly 60 does
        /// not, because the test is strictly greater. Players not registered for island PvP never
        /// poll.
        /// </summary>
        public void RefreshPvpActivityLog()
        {
            if (!IsPlayerRegisteredForIslandPvP())
            {
                return;
            }

            TimeSpan elapsed = timeService.s.time - lastPvpActivityLogUpdate;
            int pvpLogRefreshInterval = pvPRulesService.GetPvPActivityLogPollFrequencyInSeconds();
            if (pvpLogRefreshInterval <= 0)
            {
                return;
            }
            if (elapsed.TotalSeconds > pvpLogRefreshInterval)
            {
                lastPvpActivityLogUpdate = timeService.s.time;

                var p = new GetPvpActivityLogParams();
                getPvpActivityLogSignal.Dispatch(p);
            }
        }

        /// <summary>
        /// Returns the stored message for the channel last set by SetLastUsedChatChannel, or null.
        /// Modes other than Guild and GuildAdmin never have stored messages.
        /// </summary>
        public ChatServerMessage GetLastChatMessage()
        {
            if (lastChatMessages.ContainsKey(lastUsedChatViewMode))
            {
                return lastChatMessages[lastUsedChatViewMode];
            }

            return null;
        }

        public void ClearLastChatMessages()
        {
            lastChatMessages.Clear();
        }

        public int GetBadgeValueForGuildChat()
        {
            return missedGuildMessages;
        }

        public int GetBadgeValueForGuildAdminChat()
        {
            return missedGuildAdminMessages;
        }

        /// <summary>
        /// Opening a guild channel marks its messages as read by zeroing that channel's missed
        /// counter before the mode is stored.
        /// </summary>
        public void SetLastUsedChatChannel(ChatViewModes chatMode)
        {
            if( chatMode == ChatViewModes.GuildAdmin )
            {
                missedGuildAdminMessages = 0;
            }
            else if ( chatMode == ChatViewModes.Guild )
            {
                missedGuildMessages = 0;
            }
            lastUsedChatViewMode = chatMode;
        }

        /// <summary>
        /// Without a guild this reports PvpIslandLog whatever mode is stored, and leaves the stored
        /// mode unchanged.
        /// </summary>
        public ChatViewModes GetLastUsedChatChannel()
        {
            if (!HasGuild())
            {
                return ChatViewModes.PvpIslandLog;
            }

            return lastUsedChatViewMode;
        }

        public void SetFindItemData(string itemId, int itemQuantity)
        {
            findItemId = itemId;
            findItemQuantity = itemQuantity;
        }

        public string GetFindItemData()
        {
            return findItemId;
        }

        public int GetFindItemQuantity()
        {
            return findItemQuantity;
        }

        /// <summary>
        /// Applies a level-up: sets the new level, appends awarded cards without checking whether
        /// they are already owned, and adds awarded items to current quantities.
        /// </summary>
        public void PopulateFromLevelUpResponse(LevelUpResponse response)
        {
            defaultPlayerModel.playerInfo.level = response.newLevel;
            foreach (CardInfo card in response.cardsAwarded)
            {
                CardStateInfo csi = CreateCardStateInfoFromCard(card);
                defaultPlayerModel.cardsList.Add(csi);
            }

            AddInventoryItemsToPlayerInventory(response.itemsAwarded);
        }

        /// <summary>
        /// Counts card definitions with at least one available upgrade, not the upgrades
        /// themselves, so a card with three possible upgrades still adds 1. An unowned card counts
        /// when its shards already cover unlocking it.
        /// </summary>
        public int GetCollectionBadgeValue()
        {
            // count cards with available upgrades
            int result = 0;
            ReadOnlyCollection<CardDefinitionInfo> cardDefinitions = cardDefinitionService.GetCardDefinitions();
            foreach(CardDefinitionInfo cardInfo in cardDefinitions)
            {
                if( GetNumUpgradesAvailableForCard(cardInfo.cardDefinitionID) > 0 )
                {
                    ++result;
                }
            }
            return result;
        }

        /// <summary>
        /// Any positive quest count becomes 1; for example, 3 claimable quests still give a badge
        /// value of 1.
        /// </summary>
        public int GetHomeButtonBadgeValue()
        {
            // only tell players that they have a badge on their home button 
            // if they have available quest rewards to claim
            int result = GetQuestBadgeValue();
            if (result > 0)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Counts completed but unclaimed progress entries whose quest definition passes the
        /// filters below. Before the daily/event unlock level only EPIC quests count. Guild task
        /// reward quests never count here, and quests failing availability are skipped. Raw
        /// progress from the model is read rather than GetQuestProgressInfo, so recurring resets
        /// are not applied in this count.
        /// </summary>
        public int GetQuestBadgeValue()
        {
            int result = 0;

            // get quest rewards available
            // make sure player has unlocked rewards to claim
            int numQuests = questDefinitionService.GetNumQuests();
            bool dailyAndEventUnlocked = GetPlayerLevel() >= questRulesService.GetDailyAndEventUnlockLevel();

            for (int i = 0; i < numQuests; ++i)
            {
                QuestDefinitionInfo questDef = questDefinitionService.GetQuestDefinition(i);

                bool shouldBadge = true;
                
                if (!dailyAndEventUnlocked && questDef.GetQuestType() != QuestType.EPIC)
                {
                    shouldBadge = false;
                }

                if (questDef.GetQuestType() == QuestType.DAY_OF_WEEK_RECURRING && questDef.resetsOnWeekdays != null && questDef.resetsOnWeekdays.Count > 0)
                {
                    // DayOfWeek gives Sunday as 0, so it is remapped to 7 and the value compared
                    // with resetsOnWeekdays runs 1 (Monday) to 7 (Sunday). Example: a list of {1,
                    // 3} on a Sunday yields 7, which is absent, so no badge.
                    int dayOfWeek = (int)timeService.s.time.DayOfWeek;
                    if (dayOfWeek == 0)
                    {
                        dayOfWeek = 7;
                    }

                    if (!questDef.resetsOnWeekdays.Contains(dayOfWeek))
                    {
                        shouldBadge = false;
                    }                    
                }

                if (questDef.GetQuestType() == QuestType.GUILD_TASK_REWARD)
                {
                    shouldBadge = false;
                }

                // check the availability
                if (!questDefinitionService.DoesPlayerMeetAvailablityRequirements(questDef.id))
                {
                    shouldBadge = false;
                }

                // check to see if the player has passed the expiration without claiming
                // quests are claimable until expired.  
                // rules out signalling badge state for affected quests
                if (shouldBadge)
                {                
                    // Progress entries are matched by questID; the filters above only decide
                    // whether to look at them.
                    foreach (QuestProgressInfo progInfo in defaultPlayerModel.quests)
                    {
                        if (progInfo.questID.Equals(questDef.id) && !progInfo.isClaimed && progInfo.isCompleted)
                        {
                            ++result;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Ranges from 0 to 2: one for any claimable guild quest reward and one for pending join
        /// requests. Both apply only when the player has a guild.
        /// </summary>
        public int GetGuildBadgeValue()
        {
            int result = 0;
            if (HasGuild())
            {
                GuildInfo gInfo = GetPlayerGuildInfo();
                if (gInfo != null)
                {
                    if (CountClaimableQuestRewards() > 0)
                    {
                        ++result;
                    }
                    if (gInfo.requests != null && gInfo.requests.Count > 0)
                    {
                        ++result;
                    }
                }                
            }
            return result;
        }

        /// <summary>
        /// Counts events with at least one mission worth flagging. The daily and special variants
        /// below run the same test over narrower event lists.
        /// </summary>
        public int GetEventsBadgeValue()
        {
            int result = 0;

            var eventDefinitionInfos = eventDefinitionsService.GetAllEvents();
            foreach (var eventDefinitionInfo in eventDefinitionInfos)
            {
                if (ShouldBadgeForEvent(eventDefinitionInfo))
                {
                    result++;
                }
            }

            return result;
        }

        public int GetDailyEventsBadgeValue()
        {
            int result = 0;
            var eventDefinitionInfos = eventDefinitionsService.GetDailyEvents();
            foreach (var eventDefinitionInfo in eventDefinitionInfos)
            {
                if (ShouldBadgeForEvent(eventDefinitionInfo))
                {
                    result++;
                }
            }
            return result;
        }

        public int GetSpecialEventsBadgeValue()
        {
            int result = 0;
            var eventDefinitionInfos = eventDefinitionsService.GetSpecialEvents();
            foreach (var eventDefinitionInfo in eventDefinitionInfos)
            {
                if (ShouldBadgeForEvent(eventDefinitionInfo))
                {
                    ++result;
                }
            }
            return result;
        }

        /// <summary>
        /// True when the event is active and any mission of its campaign passes every check: enough
        /// qualifying characters, prerequisites cleared, sector level reached, attempts left and no
        /// pending ticket cooldown. It returns on the first mission that passes, so later missions
        /// are not examined.
        /// </summary>
        public bool ShouldBadgeForEvent(EventDefinitionInfo eventDefinitionInfo)
        {
            if (eventDefinitionsService.IsEventActive(eventDefinitionInfo))
            {
                IEnumerable<MissionDefinitionInfo> missions = campaignService.GetAllMissions(eventDefinitionInfo.campaignID);
                foreach (var mission in missions)
                {
                    bool shouldBadge = true;

                    int count = CountValidCharactersForMission(mission);
                    if (count < mission.minCharacters)
                    {
                        shouldBadge = false;
                    }

                    if (!MissionPrerequisitesAreMet(mission.id))
                    {
                        shouldBadge = false;
                    }

                    SectorDefinitionInfo sectorInfo = campaignService.GetSectorInfo(mission.sectorID);
                    if (GetPlayerLevel() < sectorInfo.requiredPlayerLevel)
                    {
                        shouldBadge = false;
                    }

                    // Attempts are counted with ignoreConcurrentLimit, so the daily remainder
                    // decides rather than the concurrent cap.
                    int availableAttempts = GetAttemptTicketsForMission(mission.id, true);
                    if (availableAttempts <= 0)
                    {
                        shouldBadge = false;
                    }
                    else
                    {
                        // The ticket's inventory name follows the campaign when tickets are shared
                        // and the mission otherwise, the same rule GetAttemptTicketsForMission
                        // uses.
                        string inventoryName;
                        CampaignDefinitionInfo campaign = campaignService.GetCampaignForMission(mission.id);
                        if (campaign.attemptTicketsAreShared)
                        {
                            inventoryName = MonocleGameConstants.GetMissionAttemptName(campaign.id);
                        }
                        else
                        {
                            inventoryName = MonocleGameConstants.GetMissionAttemptName(mission.id);
                        }
                        FreeTicket missionAttemptLimitTicket = campaignService.GetMissionAttemptLimitTicket(mission.id);
                        InventoryStateInfo attemptTicketState = GetInventoryStateInfo(inventoryName);
                        if ( attemptTicketState != null && attemptTicketState.lastRechargeTime != null && missionAttemptLimitTicket.regenIntervalSeconds != null)
                        {
                            // Cooldown is regenIntervalSeconds minus the seconds since
                            // lastRechargeTime. Example: an interval of 3600 recharged 1000
                            // seconds ago leaves 2600, so no badge; after 3600 seconds or more the
                            // value is zero or negative and the mission may badge.
                            TimeSpan timeUntilCanAttemptAgain = timeService.s.time - attemptTicketState.lastRechargeTime.Value;
                            int secondsUntilCanPurchase = missionAttemptLimitTicket.regenIntervalSeconds.Value - (int)timeUntilCanAttemptAgain.TotalSeconds;
                            if ( secondsUntilCanPurchase > 0 )
                            {
                                shouldBadge = false;
                            }
                        }
                    }

                    if (shouldBadge)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ranges from 0 to 3. One is added when the island PvP collection's full-at time has
        /// passed, one when trophies reach the next tier's promotion threshold, and one when a PvP
        /// attempt is available. GetMaxPvPTrophies returns -1 when no next tier exists, which the
        /// max &gt; 0 test excludes.
        /// </summary>
        public int GetArenaBadgeValue()
        {
            int result = 0;

            DateTime? fullAtTime = GetPlayerIslandPvPCollectionFullAtTime();
            if (fullAtTime != null)
            {
                if (fullAtTime != null && timeService.s.time >= fullAtTime.GetValueOrDefault())
                {
                    ++result;
                }
            }

            int max = GetMaxPvPTrophies();
            int current = GetPvPTrophies();
            if (max > 0 && current >= max)
            {
                ++result;
            }

            if (HasAvailablePvPAttempt())
            {
                ++result;
            }

            return result;
        }

        /// <summary>
        /// Counts pack-store items the player can take now: a free-ticket item with a positive
        /// ticket balance, or else an item with a pack coupon. Each item adds at most one, even
        /// when both apply.
        /// </summary>
        public int GetStoreBadgeValue()
        {
            int result = 0;

            List<StoreDefinitionInfo> sdiList = storeDefinitionService.GetItemListForStoreID("packStore");
            for (int i = 0; i < sdiList.Count; ++i)
            {
                StoreDefinitionInfo sdi = sdiList[i];

                // check status of free tickets
                if (sdi.freeTicket != null && GetAmount(MonocleGameConstants.GetFreeTicketName(sdi.productID)) > 0)
                {
                    ++result;
                }
                // check if player has pack coupon
                else if (GetAmount(MonocleGameConstants.GetStorePackCouponName(sdi.productID)) > 0)
                {
                    ++result;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the first quest with no trigger, an hourly reset and bonus energy among its
        /// rewards. If the player claimed it, reset boundaries are walked from local midnight in
        /// resetsEveryHours steps up to timeService.s.time. A boundary at or after the claim means
        /// the quest already reset, so null is returned. Example: every 4 hours, claimed at 05:00,
        /// now 06:30 → 00:00 and 04:00 precede the claim, so 08:00 is returned. A claim at 03:00
        /// gives null, because 04:00 follows it.
        /// </summary>
        public DateTime? GetNextFreeEnergyQuestTime()
        {
            string bonusEnergy = MonocleGameConstants.GetBonusEnergyItemName();

            List<QuestDefinitionInfo> hourlyQuests = questDefinitionService.GetQuestDefinitions(q =>
                {
                    return q.trigger.GetQuestTriggerType() == QuestTriggerType.None
                    && q.resetsEveryHours > 0
                    && q.rewards.entries.Find(r => r.Find(rr => rr.itemName == bonusEnergy) != null) != null;
                });
            if (hourlyQuests == null || hourlyQuests.Count < 1) return null;

            QuestDefinitionInfo bonusQuest = hourlyQuests[0];

            DateTime? lastBonusTime;
            QuestProgressInfo questProgress = defaultPlayerModel.quests.Find(qp => qp.questID == bonusQuest.id);
            if (questProgress != null && questProgress.isClaimed && (lastBonusTime = questProgress.lastUpdatedDate) != null)
            {
                DateTime now = timeService.s.time;
                DateTime candidateResetTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                while (candidateResetTime < now)
                {
                    if (candidateResetTime >= lastBonusTime.Value) return null;

                    candidateResetTime = candidateResetTime.AddHours(bonusQuest.resetsEveryHours);
                }
                return candidateResetTime;
            }
            else return null;
        }

        /// <summary>
        /// Merges quest updates pushed by the server. Entries whose questID already exists are
        /// updated field by field in place, and every other incoming entry is appended as is.
        /// Completed quests with a native achievement id are reported on every update that carries
        /// them, whether or not they were already complete. questsUpdatedSignal is dispatched once,
        /// after the merge.
        /// </summary>
        public void OnQuestsUpdatesAvailable(BaseResponse br)
        {
            List<QuestProgressInfo> newQuests = new List<QuestProgressInfo>();

            foreach (var qpi in br.updatedQuests)
            {
                if ( qpi.isCompleted )
                {
                    QuestDefinitionInfo def = questDefinitionService.GetQuestDefinition(qpi.questID);
                    string questDefNativeId = def == null ? null : def.GetNativeAchievementID();
                    if (questDefNativeId != null)
                    {
                        nativePlatformAuthService.util.RecordAchievementCompleted(questDefNativeId);
                    }
                }
                // check to see if we're updating an existing quest
                foreach (var quest in defaultPlayerModel.quests)
                {
                    if (quest.questID.Equals(qpi.questID))
                    {
                        // update in place
                        quest.isClaimed = qpi.isClaimed;
                        quest.isCompleted = qpi.isCompleted;
                        quest.progress = qpi.progress;
                        quest.lastUpdatedDate = qpi.lastUpdatedDate;

                        // newQuests holds the incoming objects that updated an existing entry; the
                        // loop below appends each incoming entry that List.Contains does not find
                        // in it.
                        newQuests.Add(qpi);
                    }
                }
            }

            // check to see what quests are new
            foreach (var newQpi in br.updatedQuests)
            {
                if (!newQuests.Contains(newQpi))
                {
                    defaultPlayerModel.quests.Add(newQpi);
                }
            }

            questsUpdatedSignal.Dispatch();
        }

        /// <summary>
        /// Swaps in the response's list object itself, unlike AddQuests, which refills the existing
        /// list. No achievements are reported here.
        /// </summary>
        public void ReplaceQuestProgressInfo(GetQuestsResponse response)
        {
            defaultPlayerModel.quests = response.quests;
        }

        public void UpdatePlayerName(string newName)
        {
            defaultPlayerModel.playerInfo.name = newName;
        }

        public void UpdatePlayerLeaderboardRank(int newRank)
        {
            defaultPlayerModel.leaderboardRank = newRank;
        }

        public void UpdatePlayerIslandPvPRank(int newRank)
        {
            defaultPlayerModel.islandPvPRank = newRank;
        }

        /// <summary>
        /// Delegates to the model and then always dispatches guildStateChangedSignal, so listeners
        /// read the new state.
        /// </summary>
        public void UpdateGuildInfo(GuildInfo newGuild)
        {
            defaultPlayerModel.UpdateGuildInfo(newGuild);
            guildStateChangedSignal.Dispatch();
        }

        /// <summary>
        /// Unlike level-up awards, cards already owned are repopulated in place rather than
        /// duplicated. Items are added to existing quantities.
        /// </summary>
        public void PopulateFromClaimInboxItemsResponse(ClaimInboxItemsResponse response)
        {
            foreach (var card in response.cardsAwarded)
            {
                if (PlayerHasCard(card.cardID))
                {
                    UpdateCardInPlayerInventory(card);
                }
                else
                {
                    CardStateInfo csi = CreateCardStateInfoFromCard(card);
                    defaultPlayerModel.cardsList.Add(csi);
                }
            }

            AddInventoryItemsToPlayerInventory(response.itemsAwarded);
        }

        /// <summary>
        /// Additive merge: known items gain the delta quantity, so negative deltas subtract, and
        /// unknown items are inserted from the InventoryInfo as is. Only quantity changes on
        /// existing entries, and recharge data is left alone. SetInventoryItemValues, by contrast,
        /// overwrites.
        /// </summary>
        public void AddInventoryItemsToPlayerInventory(List<InventoryInfo> inventoryList)
        {
            if (inventoryList == null)
            {
                return;
            }

            inventoryList.ForEach(delegate (InventoryInfo item)
            {
                if (defaultPlayerModel.inventory.ContainsKey(item.itemName))
                {
                    defaultPlayerModel.inventory[item.itemName].itemQuantity += item.itemQuantity;
                }
                else
                {
                    var inventoryState = new InventoryStateInfo(item);
                    defaultPlayerModel.inventory.Add(item.itemName, inventoryState);
                }
            });
        }

        /// <summary>
        /// Shard and card item names are split on ':', and the second part is used as the card
        /// definition id. All other items use the "icons" bundle.
        /// </summary>
        public string GetAssetBundleNameForInventoryItem(string inventoryItemID)
        {
            if(MonocleGameConstants.ItemIsShard(inventoryItemID) || MonocleGameConstants.ItemIsCard(inventoryItemID))
            {
                string[] itemComponents = inventoryItemID.Split(':');
                CardDefinitionInfo def = cardDefinitionService.GetCardDefinition(itemComponents[1]);
                return def.assetsBundle;
            }
            return "icons";
        }

        /// <summary>
        /// Checks item types first (equipment, training, skill, card, shard, coupon), then fixed
        /// currency names, and otherwise falls back to "icon_missing". Equipment without a
        /// definition logs an error and falls through to "icon_missing". Card and shard items
        /// return the card definition id as the icon name.
        /// </summary>
        public string GetIconNameForInventoryItem(string inventoryItemID)
        {
            if(string.IsNullOrEmpty(inventoryItemID))
            {
                return "icon_missing";
            }
            if(MonocleGameConstants.ItemIsEquipment(inventoryItemID))
            {
                string id = MonocleGameConstants.GetEquipmentIdFromEquipmentCurrencyName(inventoryItemID);
                EquipmentDefinition def = equipmentRulesService.GetEquipmentDefinition(id);
                if(def != null)
                {
                    return def.iconName;
                }
                else
                {
                    Debug.LogError("Failed to find icon for Equipment:" + inventoryItemID);
                }
            }
            else if(MonocleGameConstants.ItemIsTraining(inventoryItemID))
            {
                int tier = MonocleGameConstants.GetTrainingTierFromTrainingItemName(inventoryItemID);
                return cardRulesService.GetIconForTrainingItem(tier);
            }
            else if(MonocleGameConstants.ItemIsSkill(inventoryItemID))
            {
                // Skill items carry their tier after the first ':'. int.Parse throws if that part
                // is not numeric.
                string[] itemComponents = inventoryItemID.Split(':');
                int tier = int.Parse(itemComponents[1]);
                return cardRulesService.GetIconForSkillItem(tier);
            }
            else if(MonocleGameConstants.ItemIsCard(inventoryItemID))
            {
                CardDefinitionInfo def = cardDefinitionService.GetCardDefinition(MonocleGameConstants.GetCardIdFromCardItemName(inventoryItemID));
                return def.cardDefinitionID;
            }
            else if(MonocleGameConstants.ItemIsShard(inventoryItemID))
            {
                CardDefinitionInfo def = cardDefinitionService.GetCardDefinition(MonocleGameConstants.GetCardIdFromShardItemName(inventoryItemID));
                return def.cardDefinitionID;
            }
            else if(MonocleGameConstants.ItemIsCoupon(inventoryItemID))
            {
                return "icon_coupon";
            }
            else if(inventoryItemID.Equals("Gold"))
            {
                return "icon_coins";
            }
            else if(inventoryItemID.Equals("AllyPoint"))
            {
                return "icon_ally";
            }
            else if(inventoryItemID.Equals("PvPPoint"))
            {
                return "icon_pvp";
            }
            else if(inventoryItemID.Equals("PvPTrophy"))
            {
                return "icon_trophies";
            }
            else if(inventoryItemID.Equals("XP"))
            {
                return "icon_xp";
            }
            else if (inventoryItemID.Equals("SimTicket"))
            {
                return "icon_simTicket";
            }
            else if(inventoryItemID.Equals("Energy") || inventoryItemID.Equals(MonocleGameConstants.GetBonusEnergyItemName()))
            {
                return "icon_energy";
            }
            else if(inventoryItemID.Equals("Gem"))
            {
                return "icon_gems";
            }
            else if(inventoryItemID.Equals("GemEarned"))
            {
                return "icon_gems";
            }
            else if(inventoryItemID.Equals("GemPaid"))
            {
                return "icon_gems";
            }
            else if(inventoryItemID.Equals("GuildCurrency"))
            {
                return "icon_guild";
            }
            return "icon_missing";
        }

        /// <summary>
        /// True when any store or any mission lists the item. The mission lookup runs only when no
        /// store has it.
        /// </summary>
        public bool CanBeFound(string inventoryItemID)
        {
            return storeDefinitionService.GetStoresContainingItem(inventoryItemID).Any() ||
                campaignService.GetMissionsContainingItem(inventoryItemID).Any();
        }

        /// <summary>
        /// Checked in order: disabled items never show. Native-priced items need a loaded product
        /// with metadata. An item tied to an event that is previewing or started, and not ended,
        /// shows regardless of the later rules. Level bounds can hide it. Items not flagged visible
        /// need the checks in the block below, and a reached lifetime cap hides anything else.
        /// itemEnabled and itemVisible are read with .Value, so both must be set.
        /// </summary>
        public bool ShouldPlayerSeeStoreItem(StoreDefinitionInfo sdi)
        {
            if ( !sdi.itemEnabled.Value )
            {
                return false;
            }

            if (sdi.nativeStoreProducts != null && sdi.nativeStoreProducts.Count > 0)
            {
                Product product = storePurchasingService.GetProductByProductID(sdi.productID);
                if (product == null || product.metadata == null)
                {
                    return false;
                }
            }

            if (!String.IsNullOrEmpty(sdi.itemVisibleEventId))
            {
                bool eventActive = false;
                EventDefinitionInfo eventDef = eventDefinitionsService.GetEventDefinition(sdi.itemVisibleEventId);
                if (eventDef != null)
                {
                    if (eventDefinitionsService.HasEventStartedPreview(eventDef) || eventDefinitionsService.HasEventStarted(eventDef))
                    {
                        if (!eventDefinitionsService.HasEventEnded(eventDef))
                        {
                            eventActive = true;
                        }
                    }
                }

                if (eventActive)
                {
                    return true;
                }
            }

            if (sdi.minPlayerLevel != null && GetPlayerLevel() < sdi.minPlayerLevel.Value)
            {
                return false;
            }

            if (sdi.maxPlayerLevel != null && GetPlayerLevel() > sdi.maxPlayerLevel.Value)
            {
                return false;
            }
            // Inside this block only a coupon or a ready rewarded video returns true. A hidden
            // item that is affordable but has no rewarded video falls through to the last line,
            // which returns itemVisible, that is false.
            if (!sdi.itemVisible.Value)
            {
                // player might have a coupon for this store item
                if (GetCouponItemAmount(sdi.productID) > 0)
                {
                    return true;
                }

                // player can afford this store item
                if (sdi.GetCostOptions(GetAmountPurchasedToday(sdi)).Count == 0)
                {
                    return false;
                }
                else
                {
                    // GetCostOptions is filtered by today's purchase count only for the emptiness
                    // test; this loop walks every entry of sdi.costOptions and requires all of
                    // them to be held.
                    foreach (CostOptionInfo costOption in sdi.costOptions)
                    {
                        if (!HasInventoryItem(costOption.quantity, costOption.currency))
                        {
                            return false;
                        }
                    }
                }

                // Rewarded-video items need a configured ad unit id, an availability item for the
                // product and an ad that hasRewardedVideo reports as loaded.
                if (sdi.rewardedVideo != null)
                {
                    string adUnitId = gameConfigurationService.localConfService.conf.config.GetRewardedVideoAdUnit();
                    if (!String.IsNullOrEmpty(adUnitId) && HasInventoryItem(1, MonocleGameConstants.GetAvailabilityName(sdi.productID)))
                    {
                        return MoPub.hasRewardedVideo(adUnitId);
                    }
                    return false;
                }
            }

            if (sdi.maxLifetimePurchaseCount != null && GetNumberOfLifetimePurchases(sdi) >= sdi.maxLifetimePurchaseCount.Value)
            {
                return false;
            }

            return sdi.itemVisible.Value;
        }

        /// <summary>
        /// Overwrites quantity, lastRechargeTime and regeneratedSinceLastReset for known items and
        /// inserts unknown ones. Items absent from the list keep their values. This method is also
        /// the OnQuestInlineInventory handler.
        /// </summary>
        public void SetInventoryItemValues(List<InventoryInfo> inventoryList)
        {
            if (inventoryList == null)
            {
                return;
            }

            inventoryList.ForEach(delegate(InventoryInfo item)
            {
                if (defaultPlayerModel.inventory.ContainsKey(item.itemName))
                {
                    defaultPlayerModel.inventory[item.itemName].itemQuantity = item.itemQuantity;
                    defaultPlayerModel.inventory[item.itemName].lastRechargeTime = item.lastRechargeTime;
                    defaultPlayerModel.inventory[item.itemName].regeneratedSinceLastReset = item.regeneratedSinceLastReset;
                }
                else
                {
                    defaultPlayerModel.inventory.Add(item.itemName, new InventoryStateInfo(item));
                }
            });
        }

        /// <summary>
        /// Adds delta to an existing item only. An unknown name logs an error and changes nothing,
        /// whereas AddInventoryItemsToPlayerInventory would create the entry.
        /// </summary>
        public void AdjustInventoryItem(string itemName, int delta)
        {
            if(defaultPlayerModel.inventory.ContainsKey(itemName))
            {
                defaultPlayerModel.inventory[itemName].itemQuantity += delta;
            }
            else
            {
                Debug.LogError("AdjustInventoryItem failed to find item " + itemName);
            }
        }

        /// <summary>
        /// Repopulates the first card with this id in place and returns. When no such card is
        /// owned, a new card state is appended.
        /// </summary>
        public void UpdateCardInPlayerInventory(CardInfo updatedCard)
        {
            foreach (CardStateInfo csi in ((DefaultPlayerModel)playerModel).cardsList)
            {
                if (csi.cardDefinitionID == updatedCard.cardID)
                {
                    CardDefinitionInfo definition = cardDefinitionService.GetCardDefinition(updatedCard.cardID);

                    var statModifweirs = equipmentRulesService.GetStatModifersFromEquipment(updatedCard, definition.equipmentProgressionDefID);
                    csi.PopulateFromCardInfo(updatedCard, definition, cardRulesService.GetLevelForXP(updatedCard.xp), statModifweirs);
                    return;
                }
            }

            CardStateInfo cardState = CreateCardStateInfoFromCard(updatedCard);
            ((DefaultPlayerModel)playerModel).cardsList.Add(cardState);
        }

        /// <summary>
        /// Deletes a fixed set of PlayerPrefs keys, plus one key per quest id and one per loaded
        /// game definition id. It also removes the FTUE flag keyed by the current player id, then
        /// has ftueManagerService clear its own prefs. GetPlayerID reads playerInfo, so player data
        /// must be loaded.
        /// </summary>
        public void ClearTNGPrefs()
        {
            PlayerPrefs.DeleteKey("FACEBOOK_LOGIN_PREVIOUS_KEY");            
            PlayerPrefs.DeleteKey("NATIVE_AUTH_PREVIOUS_TOKEN");
            //delete quest triggers for all quests
            questDefinitionService.GetQuestDefinitions().ForEach(delegate(QuestDefinitionInfo q)
            {
                PlayerPrefs.DeleteKey(q.id);
            });

            //delete language key, since tng also loads this and over-write's clientify's prefs
            PlayerPrefs.DeleteKey(GameConstants.LOCALIZATION_LANG_CODE_KEY);

            //delete anon key, since clientify doesn't know or have a need to try to use 
            //the same anonymous location tracking id TNG does ( used by analytics and notifications )
            PlayerPrefs.DeleteKey("jalvabex.prirovex.monocle.server.AnonymousID");

            // Null definitions are skipped; each remaining definition's id, as a string, is
            // deleted as a PlayerPrefs key.
            gameConfigurationService.currentGameDefinitions.Values.Where(def => def != null).ToList().ForEach(delegate(GameDefsInfo def)
            {
                PlayerPrefs.DeleteKey(def.id.ToString());
            });

            //specifically remove ftue flags
            PlayerPrefs.DeleteKey("FTUE_ENABLED" + GetPlayerID());
            PlayerPrefs.DeleteKey("SOUND_FX_ENABLED");
            PlayerPrefs.DeleteKey("MUSIC_ENABLED");
            PlayerPrefs.DeleteKey("TOS_AGREEMENT_KEY");

            ftueManagerService.ClearFtueProgressInPlayerPrefs();
        }

        /// <summary>
        /// Appends one new card state per entry with no duplicate check. A null list is ignored.
        /// </summary>
        public void AddCardsToPlayerInventory(List<CardInfo> cardsAwarded)
        {
            if (cardsAwarded == null)
            {
                return;
            }

            foreach (CardInfo card in cardsAwarded)
            {
                CardStateInfo csi = CreateCardStateInfoFromCard(card);
                defaultPlayerModel.cardsList.Add(csi);
            }
        }

        /// <summary>
        /// Removes the first card with this id. If none is owned, GetCardStateInfo gives null,
        /// List.Remove returns false and the list is unchanged.
        /// </summary>
        public void RemoveCardFromPlayerInventory(string cardDefinitionID)
        {
            CardStateInfo csi = GetCardStateInfo(cardDefinitionID);
            defaultPlayerModel.cardsList.Remove(csi);
        }

        /// <summary>
        /// Refills the existing missions list rather than replacing it, so read-only views from
        /// GetMissions show the new contents.
        /// </summary>
        protected void AddMissions(List<MissionStateInfo> missions)
        {
            defaultPlayerModel.missions.Clear();
            defaultPlayerModel.missions.AddRange(missions);
        }

        protected void AddQuests(List<QuestProgressInfo> quests)
        {
            defaultPlayerModel.quests.Clear();
            defaultPlayerModel.quests.AddRange(quests);

            quests.ForEach(delegate (QuestProgressInfo qpi)
            {
                if (!qpi.isCompleted)
                {
                    return;
                }

                QuestDefinitionInfo def = questDefinitionService.GetQuestDefinition(qpi.questID);
                string questDefNativeId = def == null ? null : def.GetNativeAchievementID();
                if (questDefNativeId != null)
                {
                    nativePlatformAuthService.util.RecordAchievementCompleted(questDefNativeId);
                }
            }
            );
        }

        /// <summary>
        /// Whole units the balance covers, by integer division: 250 gold at a cost of 100 gives 2.
        /// A cost of zero or less returns 0 before dividing.
        /// </summary>
        public int GetAmountPurchasable(int cost, string itemString)
        {
            if (cost <= 0)
            {
                return 0;
            }
            return (GetAmount(itemString) / cost);
        }

        /// <summary>
        /// Every cost option must be covered, so the options act as one combined price rather than
        /// alternatives. An empty collection is affordable.
        /// </summary>
        public bool CanAfford(ReadOnlyCollection<CostOptionInfo> cost)
        {
            foreach (CostOptionInfo data in cost)
            {
                if (GetAmount(data.currency) < data.quantity)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Missing items count as 0, so an amount of 0 or less is always satisfied.
        /// </summary>
        public bool HasInventoryItem(int amount, string itemString)
        {
            return GetAmount(itemString) >= amount;
        }

        public int GetEquipmentItemAmount(string equipmentID )
        {
            return GetAmount(MonocleGameConstants.GetEquipmentCurrencyName(equipmentID));
        }

        public int GetCouponItemAmount(string storeProductID )
        {
            return GetAmount(MonocleGameConstants.GetStorePackCouponName(storeProductID));
        }

        public void UpdateDailyRewards(ClaimDailyRewardsResponse response)
        {
            defaultPlayerModel.numDailyRewardsClaimed = response.newNumDailyRewardsClaimed;
            defaultPlayerModel.lastDailyRewardClaimedDate = response.newLastDailyRewardClaimDate;
        }

        /// <summary>
        /// Claimable if nothing was ever claimed, or if timeService.s.time has a later day-of-year
        /// or a later year than the last claim. Example: last claim on 31 December, now 1 January →
        /// day 1 is not greater, but the year test passes.
        /// </summary>
        public bool HasDailyRewardToClaim()
        {
            if (defaultPlayerModel.lastDailyRewardClaimedDate == null)
            {
                return true;
            }

            if ((timeService.s.time.DayOfYear > defaultPlayerModel.lastDailyRewardClaimedDate.Value.DayOfYear) ||
                (timeService.s.time.Year > defaultPlayerModel.lastDailyRewardClaimedDate.Value.Year))
            {
                // last day claimed is not today, hence we can claim
                return true;
            }

            // we have already claimed today, so no dailies
            return false;
        }

        /// <summary>
        /// Reports 0 once a new month or year has begun since the last claim, without changing the
        /// stored count. Example: last claim 30 March, now 2 April → 0.
        /// </summary>
        public int GetNumberOfDailyRewardsClaimed()
        {
            // reset if we are in a new month...
            if (defaultPlayerModel.lastDailyRewardClaimedDate != null)
            {
                DateTime lastClaimedDate = defaultPlayerModel.lastDailyRewardClaimedDate.Value;
                if (timeService.s.time.Year > lastClaimedDate.Year ||
                    (timeService.s.time.Year == lastClaimedDate.Year && timeService.s.time.Month > lastClaimedDate.Month))
                {
                    return 0;
                }
            }

            return defaultPlayerModel.numDailyRewardsClaimed;
        }

        #region ShoppingRules

        /// <summary>
        /// True as soon as any owned card has an empty slot it can fill now, from inventory or by
        /// crafting.
        /// </summary>
        public bool CanCraftAnyEquipment()
        {
            foreach (CardStateInfo card in GetCardList())
            {
                int num = GetNumEquippableItemsForCard(card.cardDefinitionID);
                if(num > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only unowned cards can unlock. The requirement is the unlock cost at the card's first
        /// evolution level, taken from GetNumNeededShardsForCard.
        /// </summary>
        public bool CanUnlockCard(string cardDefinitionID)
        {
            if(!PlayerHasCard(cardDefinitionID))
            {
                int shardCount = GetNumShardsForCard(cardDefinitionID);
                int neededShardsCount = GetNumNeededShardsForCard(cardDefinitionID);
                if (shardCount >= neededShardsCount)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CanUnlockAnyCard()
        {
            foreach (CardDefinitionInfo cardDef in cardDefinitionService.GetCardDefinitions())
            {
                if (CanUnlockCard(cardDef.cardDefinitionID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Equipment without recipe costs is not craftable. Otherwise every entry of the shortfall
        /// list from CraftSubEquipmentShoppingList must be held; with countGold false, the Gold
        /// entry is skipped so that only materials decide.
        /// </summary>
        public bool CanCraftEquipment( EquipmentDefinition equipment, bool countGold = true )
        {
            if (equipment.recipeCosts == null || equipment.recipeCosts.Count <= 0)
            {
                // not craftable
                return false;
            }

            Dictionary<string, int> list = CraftSubEquipmentShoppingList( equipment );

            foreach( var pair in list )
            {
                bool skip = false;
                if( !countGold && pair.Key.Equals( "Gold" ) )
                {
                    skip = true;
                }
                if( !skip && GetAmount( pair.Key ) < pair.Value )
                {
                    return false;
                }
            }

            // all good
            return true;
        }

        /// <summary>
        /// Shared result of CraftSubEquipmentShoppingList. Each call clears it, so a dictionary
        /// returned earlier changes on the next call.
        /// </summary>
        private Dictionary<string, int> subEquipmentShoppingList = new Dictionary<string, int>();

        // wrapper around CraftEquipmentShoppingList that 
        // returns a dx of materials you need to craft something but don't have. 
        // also won't recurse into subitems you have enough of.
        public Dictionary<string, int> CraftSubEquipmentShoppingList( EquipmentDefinition equipment )
        {
            // At the top level the item itself is not checked against inventory, only its
            // ingredients. Gold is summed directly, and each other ingredient is expanded once per
            // unit through CraftEquipmentShoppingList using this same dictionary, so counts
            // accumulate across sibling ingredients.
            subEquipmentShoppingList.Clear();

            if (equipment.recipeCosts == null || equipment.recipeCosts.Count <= 0)
            {
                // not craftable
                return subEquipmentShoppingList;
            }

            // compare each required material to see if you already have it
            int amount;
            foreach( var subEquip in equipment.recipeCosts )
            {
                string subCurrencyName = subEquip.equipmentId;
                if( subCurrencyName.Equals( "Gold" ) )
                {
                    amount = subEquipmentShoppingList.TryGetValue( 
                        "Gold", 
                        out amount ) ? amount : 0;
                    subEquipmentShoppingList[subCurrencyName] = amount + subEquip.quantity;
                    //already owned, so no recursion
                }
                else
                {                    
                    for( int i = 0; i < subEquip.quantity; i++ )
                    {
                        CraftEquipmentShoppingList(
                            equipmentRulesService.GetEquipmentDefinition( subCurrencyName ), 
                            subEquipmentShoppingList );
                    }   
                }
            }
            return subEquipmentShoppingList;
        }

        /// <summary>
        /// Expands one unit of equipment recursively. If the player holds more of this piece than
        /// runningList already counts, or the piece has no recipe, one unit of the piece is
        /// counted. Otherwise its recipe is expanded: Gold is summed, and each other ingredient
        /// recurses once per unit. Example: a recipe of 2×A with 1 A held → the first A counts A=1.
        /// For the second, 1 &gt; 1 fails, so A's own recipe expands, or A=2 if A is raw.
        /// </summary>
        public Dictionary<string, int> CraftEquipmentShoppingList( EquipmentDefinition equipment, Dictionary<string, int> runningList = null )
        {
            if (runningList == null)
            {
                runningList = new Dictionary<string, int>();
            }

            string currencyName = MonocleGameConstants.GetEquipmentCurrencyName(equipment.id);
            int currentAmount = GetAmount(currencyName);
            int amount;
            if (!runningList.TryGetValue(currencyName, out amount))
            {
                amount = 0;
            }

            bool excess = currentAmount > amount;
            if (excess || equipment.recipeCosts == null || equipment.recipeCosts.Count <= 0)
            {
                // have a free piece for you or can't 
                // but it is actually a raw item 
                // that you won't get enough to cover your needs by atomically crafting
                runningList[currencyName] = amount + 1;
                return runningList;
            }

            // compare each required material to see if you already have it
            foreach (var subEquip in equipment.recipeCosts)
            {
                string subCurrencyName = subEquip.equipmentId;
                if (subCurrencyName.Equals("Gold"))
                {
                    if( !runningList.TryGetValue( 
                        "Gold", 
                        out amount ) )
                    {
                        amount = 0;
                    }
                    runningList[subCurrencyName] = amount + subEquip.quantity;
                    //already owned, so no recursion
                }
                else
                {
                    for (int i = 0; i < subEquip.quantity; i++)
                    {
                        CraftEquipmentShoppingList(
                            equipmentRulesService.GetEquipmentDefinition(subEquip.equipmentId),
                            runningList);
                    }
                }
            }
            return runningList;
        }

        /// <summary>
        /// Returns the stored progress, or a fresh record that is not completed and not claimed,
        /// with progress 0, which is not added to the model. For RECURRING quests, unclaimed ones
        /// and claimed trigger-less ones are reset once HasReset says the period since
        /// lastUpdatedDate has passed. Progress goes to 0 and claimed to false; trigger-less quests
        /// become completed at once, triggered ones not completed. The stored object is the one
        /// returned, so the reset persists. The quest definition must exist.
        /// </summary>
        public QuestProgressInfo GetQuestProgressInfo(string questID)
        {
            QuestProgressInfo result =
                defaultPlayerModel.quests.FirstOrDefault(s => s.questID == questID);

            if (result == null)
            {
                result = new QuestProgressInfo();
                result.questID = questID;
                result.progress = 0;
                result.isClaimed = false;
                result.isCompleted = false;
            }

            QuestDefinitionInfo questDef = questDefinitionService.GetQuestDefinition(questID);
            if (questDef.GetQuestType() == QuestType.RECURRING)
            {
                if (!result.isClaimed || (result.isClaimed && questDef.trigger.GetQuestTriggerType() == QuestTriggerType.None))
                {
                    if (result.lastUpdatedDate != null)
                    {
                        if (result.lastUpdatedDate != null)
                        {
                            if (timeService.HasReset(result.lastUpdatedDate.Value, questDef.resetsEveryHours, questDef.resetsOnWeekdays))
                            {
             
                                result.progress = 0;                                 
                                if (questDef.trigger.GetQuestTriggerType() == QuestTriggerType.None)
                                {                                    
                                    result.isClaimed = false;
                                    result.isCompleted = true;
                                }
                                else
                                {
                                    result.isClaimed = false;
                                    result.isCompleted = false;
                                }

                                Debug.Log("Reset happened! ");
                            }
                        }
                    }
                }
            }            

            return result;
        }

        /// <summary>
        /// Every prerequisite needs a mission state with at least one star. A mission with no
        /// prerequisites is met.
        /// </summary>
        public bool MissionPrerequisitesAreMet(string missionId)
        {
            MissionDefinitionInfo def = campaignService.GetMissionInfo(missionId);
            bool met = true;

            foreach (var missionPrerequisitesId in def.prerequisites)
            {
                var prereqMission = GetMission(missionPrerequisitesId);
                if (prereqMission == null || prereqMission.stars <= 0)
                {
                    met = false;
                }
            }
            return met;
        }

        /// <summary>
        /// Lists owned card ids that can train, upgrade a skill or fill an equipment slot, with
        /// each id at most once because of the else-if chain. GetNumUpgradesAvailableForCard also
        /// counts equipment level-ups and evolution, which this list does not check.
        /// </summary>
        public List<string> GetUpgradeableCardsList()
        {
            List<string> upgradeableCards = new List<string>();

            foreach (var ownedCard in GetCardList())
            {
                if (CanTrainCard(ownedCard.cardDefinitionID))
                {
                    upgradeableCards.Add(ownedCard.cardDefinitionID);
                }
                else if (GetNumUpgradeableSkillsForCard(ownedCard.cardDefinitionID) > 0)
                {
                    upgradeableCards.Add(ownedCard.cardDefinitionID);
                }
                else if (GetNumEquippableItemsForCard(ownedCard.cardDefinitionID) > 0)
                {
                    upgradeableCards.Add(ownedCard.cardDefinitionID);
                }
            }

            return upgradeableCards;
        }

        /// <summary>
        /// Counts owned cards that carry any of the required tags and meet the mission's minimum
        /// level, derived from XP, and minimum evolution.
        /// </summary>
        public int CountValidCharactersForMission(MissionDefinitionInfo missionDefinitionInfo)
        {
            int count = 0;

            foreach (var csi in GetCardList())
            {
                bool hasTags = csi.cardDefinitionInfo.DoesCardHaveAnyTags(missionDefinitionInfo.requiredTags);
                bool hasLevel = cardRulesService.GetLevelForXP(csi.xp) >= missionDefinitionInfo.minLevel;
                bool hasEvo = csi.evoLevel >= missionDefinitionInfo.minEvo;
                if (hasTags && hasLevel && hasEvo)
                {
                    count++;
                }
            }

            return count;
        }

        public bool IsLimitedAttemptMission( string missionID )
        {
            return (campaignService.GetMissionAttemptLimitTicket(missionID) != null);
        }

        /// <summary>
        /// Takes the minimum of energy-limited runs, attempt tickets when the campaign has an
        /// attempt ticket, and sim tickets when simming. Energy runs are energy divided by cost, or
        /// int.MaxValue when the mission is free. Example: 23 energy at a cost of 6 gives 3, and
        /// with 1 ticket left gives 1.
        /// </summary>
        public int GetAvailableMissionAttempts( string missionID, bool simming = false )
        {
            // Necessary energy available
            int energyNeeded = campaignService.GetEnergyCostForMission(missionID);
            int availableAttempts = (energyNeeded == 0) ? int.MaxValue : this.GetEnergy() / energyNeeded;

            // Check attempt ticket limitations
            CampaignDefinitionInfo campaign = campaignService.GetCampaignForMission(missionID);
            if(campaign.attemptTicket != null)
            {
                availableAttempts = Math.Min(GetAttemptTicketsForMission(missionID), availableAttempts);
            }

            // Check sim ticket limitations
            if(simming)
            {
                availableAttempts = Math.Min(availableAttempts, GetSimTickets());
            }

            return availableAttempts;
        }

        /// <summary>
        /// Only for limited-attempt missions; IsLimitedAttemptMission tells whether there is a
        /// ticket to read maxDaily from.
        /// </summary>
        public int GetDailyAttemptsMax( string missionID )
        {
            return campaignService.GetMissionAttemptLimitTicket(missionID).maxDaily;
        }

        public ReadOnlyCollection<MissionStateInfo> GetMissions()
        {
            // Read-only wrapper over the live list, so it reflects later changes.
            return (defaultPlayerModel.missions.AsReadOnly());
        }

        /// <summary>
        /// Sums stars only over the missions of campaigns "c1" and "c2", and missions without state
        /// add nothing. GetNumCompletedStars below sums every mission state instead.
        /// </summary>
        public int GetNumCompletedCampaignStars()
        {
            int numTriStars = 0;

            var campaign1MissionInfo = campaignService.GetAllMissions("c1");
            foreach (var missionDef in campaign1MissionInfo)
            {
                var mission = GetMission(missionDef.id);
                if (mission != null)
                {
                    numTriStars += mission.stars;
                }
            }

            var campaign2MissionInfo = campaignService.GetAllMissions("c2");
            foreach (var missionDef in campaign2MissionInfo)
            {
                var mission = GetMission(missionDef.id);
                if (mission != null)
                {
                    numTriStars += mission.stars;
                }
            }

            return numTriStars;
        }

        public int GetNumCompletedStars()
        {
            int numTriStars = 0;
            foreach (var mission in GetMissions())
            {
                numTriStars += mission.stars;
            }
            return numTriStars;
        }

        /// <summary>
        /// Linear search by definition id. Returns null when the player has no state for that
        /// mission.
        /// </summary>
        public MissionStateInfo GetMission(string missionId)
        {
            for (int i = 0; i < defaultPlayerModel.missions.Count; i++)
            {
                MissionStateInfo mission = defaultPlayerModel.missions[i];
                if (mission.missionDefID.Equals(missionId))
                {
                    return mission;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the campaign's missions in the service's order and stops at the first whose
        /// prerequisites are unmet. It returns true only for the last mission reached before that
        /// point. Example: with m1, m2, m3 and m3 blocked, only m2 gives true. An unknown campaign
        /// gives false.
        /// </summary>
        public bool IsLastMissionAvailable(string missionId)
        {
            var campaign = campaignService.GetCampaignForMission(missionId);
            if (campaign == null) return false;
            var missionInfos = campaignService.GetAllMissions(campaign.id);

            string lastAvailableMission = null;

            for (int i = 0; i < missionInfos.Count(); ++i)
            {
                var missionInfo = missionInfos.ElementAt(i);
                if (!MissionPrerequisitesAreMet(missionInfo.id))
                {
                    // we hit the first one that doesnt have prereqs
                    // the last one is our last available
                    break;
                }
                lastAvailableMission = missionInfo.id;
            }

            if (lastAvailableMission == missionId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks energy only, with bonus energy included through GetEnergy.
        /// CanStartLimitedAttemptMission checks attempt tickets separately.
        /// </summary>
        public bool CanStartMission(string missionId)
        {
            // do they have enough energy?
            if (GetEnergy() < campaignService.GetEnergyCostForMission(missionId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Simulation needs a three-star clear of the mission.
        /// </summary>
        public bool CanSimulateMission(string missionId)
        {
            MissionStateInfo mi = GetMission(missionId);
            if (mi != null && mi.stars >= 3)
            {
                return true;
            }
            return false;
        }

        public bool CanStartLimitedAttemptMission(string missionId)
        {
            if (GetAttemptTicketsForMission(missionId) <= 0)
            {
                return false;
            }
            return true;
        }

        public void AddMissionInfo(MissionStateInfo msi)
        {
            defaultPlayerModel.missions.Add(msi);
        }

        /// <summary>
        /// Read-only wrapper over the live card list.
        /// </summary>
        public ReadOnlyCollection<CardStateInfo> GetCardList()
        {
            return (defaultPlayerModel.cardsList.AsReadOnly());
        }

        /// <summary>
        /// Scratch lists reused by GetSortedCardsList and cleared on each call. finalSortedList is
        /// returned as the same object every time, so a caller's reference changes on the next
        /// call.
        /// </summary>
        List<CardDefinitionInfo> sortedCardsToUse = new List<CardDefinitionInfo>();
        List<CardDefinitionInfo> sortedOwnedCardList = new List<CardDefinitionInfo>();
        
        List<CardDefinitionInfo> validOwnedCardList = new List<CardDefinitionInfo>();        
        List<CardDefinitionInfo> sortedUnownedCardsList = new List<CardDefinitionInfo>();
        List<CardDefinitionInfo> finalSortedList = new List<CardDefinitionInfo>();

        /// <summary>
        /// Keeps filtered definitions, dropping hidden cards unless they are owned or have shards.
        /// Owned playable cards come first, sorted by id. The rest follow by shard progress,
        /// highest first. Example: unowned A at 5/10 (0.5) and B at 9/10 (0.9) → B, then A.
        /// Intersect, Except and Union use default equality and drop duplicates.
        /// </summary>
        public List<CardDefinitionInfo> GetSortedCardsList(List<string> filters, MonocleGameConstants.FILTERING_OPTIONS filtersOptions)
        {
            sortedCardsToUse.Clear();
            foreach (CardDefinitionInfo card in cardDefinitionService.GetCardDefinitions(filters, filtersOptions))
            {
                if (!card.isHidden || PlayerHasCard(card.cardDefinitionID) || GetNumShardsForCard(card.cardDefinitionID) > 0)
                {
                    sortedCardsToUse.Add(card);
                }
            }

            sortedOwnedCardList.Clear();

            foreach (var card in GetCardList())
            {
                var cardDef = cardDefinitionService.GetCardDefinition(card.cardDefinitionID);
                if (cardDef.isPlayable)
                {
                    sortedOwnedCardList.Add( cardDef );
                }
            }
       
            validOwnedCardList.Clear();
            validOwnedCardList.AddRange(sortedCardsToUse.Intersect(sortedOwnedCardList));
            validOwnedCardList.Sort((x, y) => x.cardDefinitionID.CompareTo(y.cardDefinitionID));
            
            sortedUnownedCardsList.Clear();
            sortedUnownedCardsList.AddRange(sortedCardsToUse.Except(sortedOwnedCardList));
            sortedUnownedCardsList.Sort((x, y) => GetNumShardsPercentageForCard(y.cardDefinitionID).CompareTo(GetNumShardsPercentageForCard(x.cardDefinitionID)));

            finalSortedList.Clear();
            finalSortedList.AddRange(validOwnedCardList.Union(sortedUnownedCardsList));

            return finalSortedList;
        }

        /// <summary>
        /// Replaces the campaign's stored squad with the caller's list object itself; the PvP
        /// variant below stores a copy instead.
        /// </summary>
        public void UpdatePlayerPriorSquad(string campaignID, List<string> usedCards)
        {
            if (defaultPlayerModel.priorSquads.ContainsKey(campaignID))
            {
                defaultPlayerModel.priorSquads.Remove(campaignID);
            }

            defaultPlayerModel.priorSquads.Add(campaignID, usedCards);
        }

        /// <summary>
        /// Resolves stored card ids to owned card states and skips ids that are no longer owned.
        /// </summary>
        public List<CardStateInfo> GetPrevCharactersUsedForCampaign(string campaignID)
        {
            var result = new List<CardStateInfo>();
            foreach (var pair in defaultPlayerModel.priorSquads)
            {
                if (pair.Key.Equals(campaignID))
                {
                    foreach (var cardId in pair.Value)
                    {
                        var card = GetCardStateInfo(cardId);
                        if (card != null)
                        {
                            result.Add(card);
                        }
                    }
                }
            }
            return result;
        }

        public void UpdatePlayerPriorPvPSquad(List<string> usedCards)
        {
            if (defaultPlayerModel.priorSquads.ContainsKey("islandPvpSquad"))
            {
                defaultPlayerModel.priorSquads.Remove("islandPvpSquad");
            }
            var copy = new List<string>();
            foreach (var cardId in usedCards)
            {
                copy.Add(cardId);
            }

            defaultPlayerModel.priorSquads.Add("islandPvpSquad", copy);
        }

        /// <summary>
        /// Returns the stored PvP squad resolved to card states, keeping null for ids that are no
        /// longer owned. With no stored squad, or an empty one, it falls back to the first six
        /// owned cards. With fewer than six cards owned, it returns the model's own list object.
        /// </summary>
        public List<CardStateInfo> GetPrevCharactersUsedForPvP()
        {
            var result = new List<CardStateInfo>();

            if (defaultPlayerModel.priorSquads.ContainsKey("islandPvpSquad"))
            {
                var prevSquad = defaultPlayerModel.priorSquads["islandPvpSquad"];
                foreach (var cardId in prevSquad)
                {
                    var card = GetCardStateInfo(cardId);
                    result.Add(card);
                }
            }

            if (result.Count == 0)
            {
                if (defaultPlayerModel.cardsList.Count >= 6)
                {
                    return defaultPlayerModel.cardsList.GetRange(0, 6);
                }

                return defaultPlayerModel.cardsList;
            }

            return result;
        }

        /// <summary>
        /// The first five owned cards, in list order.
        /// </summary>
        public List<CardStateInfo> GetCharactersAssignedForMission()
        {
            var result = new List<CardStateInfo>();
            foreach (var card in defaultPlayerModel.cardsList)
            {
                if (result.Count >= 5)
                {
                    break;
                }

                result.Add(card);
            }
            return result;
        }

        public int GetQuantityOfCardType(string cardType)
        {
            // not implemented for player models
            return 0;
        }

        /// <summary>
        /// Skipped only while the player is below the unlock level and owns fewer than six cards;
        /// meeting either condition ends the skip.
        /// </summary>
        public bool ShouldSkipSquadSelect()
        {
            if (GetPlayerLevel() < playerRulesService.GetPlayerLevelToUnlockSquadSelect() && GetCardList().Count < 6)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Linear scans by definition id. GetCardStateInfo returns null when the card is not owned,
        /// and several callers dereference its result directly, so they need an owned card.
        /// </summary>
        public bool PlayerHasCard(string cardDefinitionID)
        {
            foreach (CardStateInfo card in defaultPlayerModel.cardsList)
            {
                if (card.cardDefinitionID.Equals(cardDefinitionID))
                {
                    return true;
                }
            }
            return false;
        }

        public CardStateInfo GetCardStateInfo(string cardDefinitionID)
        {
            foreach (CardStateInfo card in defaultPlayerModel.cardsList)
            {
                if (card.cardDefinitionID.Equals(cardDefinitionID))
                {
                    return card;
                }
            }
            return null;
        }

        /// <summary>
        /// For an owned card, counts up to five kinds: training (below player level with enough
        /// item XP for the next level), a skill upgrade, a fillable equipment slot, an equipment
        /// level-up when fully equipped below the allowed maximum, and evolution when shards cover
        /// the cost. An unowned card scores 1 if its shards cover unlocking, otherwise 0.
        /// </summary>
        public int GetNumUpgradesAvailableForCard(string cardDefinitionID)
        {
            int numUpgrades = 0;

            if (PlayerHasCard(cardDefinitionID))
            {
                CardStateInfo cardState = GetCardStateInfo(cardDefinitionID);

                int currentLevel = cardRulesService.GetLevelForXP(cardState.xp);
                if (currentLevel < GetPlayerLevel() && HasEnoughTrainingItemsToTrainCard(cardDefinitionID))
                {
                    numUpgrades++;
                }

                if (GetNumUpgradeableSkillsForCard(cardDefinitionID) > 0)
                {
                    numUpgrades++;
                }
                if (GetNumEquippableItemsForCard(cardDefinitionID) > 0)
                {
                    numUpgrades++;
                }

                bool fullyEquipped = cardState.FullyEquipped();
                int maxAllowedLevel = equipmentRulesService.GetMaxAllowedEquipmentLevelForCharacter(cardState);
                if (fullyEquipped && maxAllowedLevel > cardState.GetEquipmentLevel())
                {
                    numUpgrades ++;
                }

                if (cardState.evoLevel < cardRulesService.GetMaxEvoLevel() &&
                    GetNumShardsForCard(cardDefinitionID) >= GetNumNeededShardsForCard(cardDefinitionID))
                {
                    numUpgrades ++;
                }
            }
            else
            {
                // new unlock
                if( GetNumShardsForCard(cardDefinitionID) >= GetNumNeededShardsForCard(cardDefinitionID) )
                {
                    ++numUpgrades;
                }
            }
            return numUpgrades;
        }

        /// <summary>
        /// Passes the owned card's state to CanUpgradeSkill for each skill in the card definition.
        /// </summary>
        public int GetNumUpgradeableSkillsForCard(string cardDefinitionID)
        {
            int numSkills = 0;
            CardDefinitionInfo cardDef = cardDefinitionService.GetCardDefinition(cardDefinitionID);
            CardStateInfo cardState = GetCardStateInfo(cardDefinitionID);
            for (int i = 0; i < cardDef.skillsList.Count; i++)
            {
                SkillDefinitionInfo skillDef = cardDef.skillsList[i];
                if (CanUpgradeSkill(cardState, skillDef))
                {
                    numSkills++;
                }
            }
            return numSkills;
        }

        /// <summary>
        /// One more level is possible when the skill is below its maximum and the character level,
        /// equipment level and every cost item for the current level's upgrade are all met. A null
        /// cost list counts as free.
        /// </summary>
        public bool CanUpgradeSkill(CardStateInfo csi, SkillDefinitionInfo sdi)
        {
            int currentLevel = csi.GetSkillLevel(sdi);
            if (currentLevel >= cardRulesService.GetMaxSkillLevel(sdi))
            {
                return false;
            }

            int characterLevel = cardRulesService.GetLevelForXP(csi.xp);
            int equipmentLevel = csi.GetEquipmentLevel();

            int requiredCharacterLevel = cardRulesService.GetSkillUpgradeRequiredCharacterLevel(sdi, currentLevel);
            bool hasEnoughCharacterLevel = characterLevel >= requiredCharacterLevel;

            int requiredEquipmentLevel = cardRulesService.GetSkillUpgradeRequiredEquipmentLevel(sdi, currentLevel);
            bool hasEquipmentLevel = equipmentLevel >= requiredEquipmentLevel;

            List<CostOptionInfo> cost = cardRulesService.GetSkillUpgradeCosts(sdi, currentLevel);
            bool hasEnoughItems = true;
            if (cost != null)
            {
                foreach (var costOption in cost)
                {
                    if (!HasInventoryItem(costOption.quantity, costOption.currency))
                    {
                        hasEnoughItems = false;
                    }
                }
            }

            if (hasEnoughCharacterLevel && hasEquipmentLevel && hasEnoughItems)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts consecutive next levels from the current one. Each step needs its own level
        /// requirements, and every cost entry gathered so far is checked alone against inventory.
        /// Example: level 2 of 5, steps costing 10, 20 and 30 gold, 35 held → the first two steps
        /// pass, the third fails on 30, so maxSkillLevel becomes 4 and the result is 2.
        /// </summary>
        public int CountSkillUpgrades(CardStateInfo csi, SkillDefinitionInfo sdi)
        {
            int currentLevel = csi.GetSkillLevel(sdi);
            int maxSkillLevel = cardRulesService.GetMaxSkillLevel(sdi);
            if (currentLevel >= maxSkillLevel)
            {
                return 0;
            }

            int characterLevel = cardRulesService.GetLevelForXP(csi.xp);
            int equipmentLevel = csi.GetEquipmentLevel();

            List<CostOptionInfo> allCosts = new List<CostOptionInfo>();

            // Go over the skill level cap to see how many we can actually afford
            for(int i = currentLevel; i < maxSkillLevel; i++)
            {
                int requiredCharacterLevel = cardRulesService.GetSkillUpgradeRequiredCharacterLevel(sdi, i);
                bool hasEnoughCharacterLevel = characterLevel >= requiredCharacterLevel;

                int requiredEquipmentLevel = cardRulesService.GetSkillUpgradeRequiredEquipmentLevel(sdi, i);
                bool hasEquipmentLevel = equipmentLevel >= requiredEquipmentLevel;

                bool hasEnoughItems = true;
                List<CostOptionInfo> cost = cardRulesService.GetSkillUpgradeCosts(sdi, i);
                if (cost != null)
                {
                    allCosts.AddRange(cost);
                    foreach (var costOption in allCosts)
                    {
                        if (!HasInventoryItem(costOption.quantity, costOption.currency))
                        {
                            hasEnoughItems = false;
                        }
                    }
                }

                if( hasEnoughCharacterLevel && hasEquipmentLevel && hasEnoughItems )
                {
                    continue;
                }
                maxSkillLevel = i;
                break;
            }
            return maxSkillLevel - currentLevel;
        }

        /// <summary>
        /// For each empty slot, the target piece comes from the card's equipment progression at its
        /// current equipment level. A slot counts when the card's level meets the piece's
        /// requiredLevel and the player holds the piece or can craft it. The card must be owned.
        /// </summary>
        public int GetNumEquippableItemsForCard(string cardDefinitionID)
        {
            int numEquippableItems = 0;
            CardStateInfo cardState = GetCardStateInfo(cardDefinitionID);
            for (int i = 0; i < cardState.GetNumEquipmentSlots(); i++)
            {
                if (!cardState.HasEquipmentAtSlot(i))
                {
                    string equipmentID = cardState.GetEquipmentProgressionID();
                    string currencyEquipmentName = equipmentRulesService.GetEquipmentCurrencyName(equipmentID, cardState.GetEquipmentLevel(), i);

                    string targetEquipmentID = equipmentRulesService.GetEquipmentID(equipmentID, cardState.GetEquipmentLevel(), i);
                    EquipmentDefinition targetEquipmentDef = equipmentRulesService.GetEquipmentDefinition(targetEquipmentID);

                    bool hasEquipmentPiece = HasInventoryItem(1, currencyEquipmentName) || CanCraftEquipment(targetEquipmentDef);

                    // does character meet equipment level requirements
                    bool canEquip = cardState.level >= targetEquipmentDef.requiredLevel;
                    if (canEquip && hasEquipmentPiece)
                    {
                        numEquippableItems++;
                    }
                }
            }
            return numEquippableItems;
        }

        /// <summary>
        /// Adds the XP of every held training item across all tiers to the card's XP, converts the
        /// total to a level, caps it at the player level and returns the gain. Example: if that
        /// total reaches level 6 from level 4 with the player at level 5, the result is 1.
        /// </summary>
        public int CountLevelsTrainableForCard(string cardDefinitionID)
        {
            CardStateInfo csi = GetCardStateInfo(cardDefinitionID);
            int currentLevel = cardRulesService.GetLevelForXP(csi.xp);

            int maxXP = csi.xp;
            for(int i = cardRulesService.GetMaxTrainingItemTiers()-1; i >= 0; --i)
            {
                int count = GetNumTrainingItemsForTier(i);
                if(count > 0)
                {
                    maxXP += cardRulesService.GetXpForTrainingItemAtTier(i) * count;
                }
            }

            int maxLevel = cardRulesService.GetLevelForXP(maxXP);
            maxLevel = Mathf.Min(maxLevel, GetPlayerLevel());
            int levels = maxLevel - currentLevel;

            return levels;
        }

        /// <summary>
        /// True when the card's XP plus the XP of all held training items reaches the threshold for
        /// the card's next level, i.e. at least one level can be trained.
        /// </summary>
        public bool HasEnoughTrainingItemsToTrainCard(string cardDefinitionID)
        {
            CardStateInfo csi = GetCardStateInfo(cardDefinitionID);

            int currentXP = csi.xp;
            for(int i = cardRulesService.GetMaxTrainingItemTiers()-1; i >= 0; --i)
            {
                int count = GetNumTrainingItemsForTier(i);
                if(count > 0)
                {
                    currentXP += cardRulesService.GetXpForTrainingItemAtTier(i) * count;
                }
            }

            int nextLevelCharacterXPNeeds = cardRulesService.GetLevelForXP(csi.xp) + 1;
            if(currentXP >= cardRulesService.GetXPForLevel(nextLevelCharacterXPNeeds))
            {
                return true;
            }
            return false;
        }

        public int GetNumShardsForCard(string cardDefinitionID)
        {
            string currencyName = MonocleGameConstants.GetShardItemName(cardDefinitionID);
            int numShards = GetAmount(currencyName);
            return numShards;
        }

        /// <summary>
        /// A fraction, not a percent: 5 held of 10 needed gives 0.5, and values above 1 mean more
        /// than enough.
        /// </summary>
        public float GetNumShardsPercentageForCard( string cardDefinitionID )
        {
            float numShards = GetNumShardsForCard( cardDefinitionID );
            float numNeeded = GetNumNeededShardsForCard( cardDefinitionID );
            return ( numShards / numNeeded);
        }

        /// <summary>
        /// Owned cards need the evolution cost for their current evoLevel. Unowned cards need the
        /// unlock cost at the definition's firstEvoLevel.
        /// </summary>
        public int GetNumNeededShardsForCard(string cardDefinitionID)
        {
            if (PlayerHasCard(cardDefinitionID))
            {
                foreach (CardStateInfo card in ((DefaultPlayerModel)playerModel).cardsList)
                {
                    if (card.cardDefinitionID.Equals(cardDefinitionID))
                    {
                        int shardCost;
                        shardCost = cardRulesService.GetShardCostToEvo(card.evoLevel);
                        return shardCost;
                    }
                }
            }
            else
            {
                CardDefinitionInfo cardDef = cardDefinitionService.GetCardDefinition(cardDefinitionID);
                int shardCost = cardRulesService.GetShardCostToUnlock(cardDef.firstEvoLevel);
                return shardCost;
            }

            // there may be no first evo cost as in the pilot case - but the cost to unlock is the cost at base level (1st evo)
            int shardCost1 = cardRulesService.GetShardCostAtBaseLevel(cardDefinitionID);
            return shardCost1;
        }

        /// <summary>
        /// Training is offered only for owned cards whose level is below GetMaxCharacterLevel,
        /// which equals the player level, and only when held items reach the next level.
        /// </summary>
        public bool CanTrainCard(string cardDefinitionID)
        {
            CardStateInfo csi = GetCardStateInfo(cardDefinitionID);
            if (csi == null) return false;

            // cap to player level
            if (csi.level >= GetMaxCharacterLevel())
            {
                return false;
            }

            if (!HasEnoughTrainingItemsToTrainCard(cardDefinitionID))
            {
                // You don't have enough items, so don't even offer training
                return false;
            }

            // all that matters is whether or not they have enough XP-giving items
            return true;
        }

        public int GetNumTrainingItemsForTier(int tier)
        {
            string currencyName = MonocleGameConstants.GetTrainingItemName(tier);
            return GetAmount(currencyName);
        }

        /// <summary>
        /// Names that aren't skill items return 0, even if such an item is held.
        /// </summary>
        public int GetNumSkillItems(string skillItemName)
        {
            if (MonocleGameConstants.ItemIsSkill(skillItemName))
            {
                return GetAmount(skillItemName);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Total "XP" minus the "XP_Spent" pool; for example, 1200 and 1000 leave 200.
        /// </summary>
        public int GetPlayerXP()
        {
            int xp = GetAmount("XP");
            int pooledXP = GetAmount("XP_Spent");
            int leftOverXP = xp - pooledXP;
            return leftOverXP;
        }

        /// <summary>
        /// Earned plus paid gems. Raw reads are needed because GetAmount("Gem") itself calls this
        /// method.
        /// </summary>
        public int GetGems()
        {
            var amount = GetAmountRaw("GemEarned") +
                   GetAmountRaw("GemPaid");

            return amount;
        }

        /// <summary>
        /// Returns the live entry, so changes made through it write straight into inventory;
        /// GetInventoryItemType1Status relies on this.
        /// </summary>
        public InventoryStateInfo GetInventoryStateInfo(string key)
        {
            if (defaultPlayerModel.inventory.ContainsKey(key))
            {
                return defaultPlayerModel.inventory[key];
            }
            return null;
        }

        #endregion ShoppingRules

        /// <summary>
        /// For each owned card, checks the target pieces of six slots at its current equipment
        /// level. The card is added once if any recipe needs more of this equipment than the player
        /// holds. Names that are not equipment items return null, not an empty list.
        /// </summary>
        public List<CardStateInfo> GetCardListThatNeedEquipment(string equipmentCurrencyName)
        {
            if (!MonocleGameConstants.ItemIsEquipment(equipmentCurrencyName))
            {
                return null;
            }

            List<CardStateInfo> result = new List<CardStateInfo>();
            int equipmentAmount = GetAmount(equipmentCurrencyName);
            string equipmentID = MonocleGameConstants.GetEquipmentIdFromEquipmentCurrencyName(equipmentCurrencyName);

            foreach (CardStateInfo card in GetCardList())
            {
                bool foundCardMatch = false;
                for (int i = 0; i < 6 && !foundCardMatch; ++i)
                {
                    string cardProgressionID = card.GetEquipmentProgressionID();

                    string targetEquipmentID = equipmentRulesService.GetEquipmentID(cardProgressionID, card.GetEquipmentLevel(), i);
                    EquipmentDefinition targetEquipmentDef = equipmentRulesService.GetEquipmentDefinition(targetEquipmentID);
                    foreach (var subequip in targetEquipmentDef.recipeCosts)
                    {
                        if (subequip.equipmentId.Equals(equipmentID)
                               && subequip.quantity > equipmentAmount)
                        {
                            result.Add(card);
                            foundCardMatch = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same test as GetCardListThatNeedEquipment, but it stops at the first card that needs the
        /// equipment.
        /// </summary>
        public bool DoesPlayerNeedEquipment(string equipmentCurrencyName)
        {
            if (!MonocleGameConstants.ItemIsEquipment(equipmentCurrencyName))
            {
                return false;
            }

            int equipmentAmount = GetAmount(equipmentCurrencyName);
            string equipmentID = MonocleGameConstants.GetEquipmentIdFromEquipmentCurrencyName(equipmentCurrencyName);

            // for each card
            // look at what it can equip
            // check available equipment for that item
            // see if any of the equipment is needed
            // if you don't have enough, show the ? icon
            foreach (CardStateInfo card in GetCardList())
            {
                // for each equipment slot
                for (int i = 0; i < 6; ++i)
                {
                    string cardProgressionID = card.GetEquipmentProgressionID();
                    EquipmentDefinition targetEquipmentDef = equipmentRulesService.GetEquipmentDefinition(
                        equipmentRulesService.GetEquipmentID(cardProgressionID, card.GetEquipmentLevel(), i));
                    foreach(var subequip in targetEquipmentDef.recipeCosts)
                    {
                        if (subequip.equipmentId.Equals(equipmentID)
                            && subequip.quantity > equipmentAmount)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves only four named currencies. Any other name returns -1, which differs from a
        /// zero balance.
        /// </summary>
        public int GetCurrencyAmount(String currencyName)
        {
            switch (currencyName)
            {
                case "Gem":
                    {
                        return GetGems();
                    }
                case "AllyPoint":
                    {
                        return GetAllyPoints();
                    }
                case "PvPPoint":
                    {
                        return GetPvPPoints();
                    }
                case "GuildCurrency":
                    {
                        return GetGuildCurrency();
                    }
                default:
                    return -1;
            }
        }

        public int GetFreeStoreTicketQuantity(string ticketName)
        {
            return GetAmount(ticketName);
        }

        /// <summary>
        /// Daily regenerations left: maxDaily minus regeneratedSinceLastReset, less one more when
        /// no ticket is held. Example: maxDaily 3 and 1 regenerated → 2 while holding one, 1 while
        /// holding none. A null ticket gives -1 and an unknown item gives 0.
        /// </summary>
        public int GetRemainingFreeStoreTickets(string ticketName, FreeTicket ft)
        {
            if (ft == null)
            {
                return -1;
            }

            InventoryStateInfo freeTicketInventoryItem = GetInventoryStateInfo(ticketName);
            if (freeTicketInventoryItem != null)
            {
                if (freeTicketInventoryItem.itemQuantity > 0)
                {
                    return ft.maxDaily - freeTicketInventoryItem.regeneratedSinceLastReset;
                }
                else
                {
                    return ft.maxDaily - freeTicketInventoryItem.regeneratedSinceLastReset - 1;
                }
            }
            return 0;
        }

        public InventoryStateInfo GetPvPInventoryStateInfo()
        {
            return GetInventoryStateInfo("PvPAttempt");
        }

        /// <summary>
        /// Regen interval minus the seconds since lastRechargeTime. It is 0 when there is no
        /// recharge time and negative once overdue. Example: a 1800-second interval recharged 600
        /// seconds ago → 1200.
        /// </summary>
        public int GetRemainingTimeTillPvPAttemptRegen()
        {
            InventoryStateInfo pvpAttemptInventoryItem = GetPvPInventoryStateInfo();
            int remainingTimeInSecondsTillPvPRegen = 0;
            if (pvpAttemptInventoryItem.lastRechargeTime != null)
            {
                TimeSpan diff = timeService.s.time - pvpAttemptInventoryItem.lastRechargeTime.Value;
                remainingTimeInSecondsTillPvPRegen = pvPRulesService.GetRegenIntervalInSeconds() - (int)diff.TotalSeconds;
            }
            return remainingTimeInSecondsTillPvPRegen;
        }

        /// <summary>
        /// A reset since the last recharge makes an attempt available at once. Otherwise the daily
        /// limit is checked, and then a held attempt or an elapsed regen timer qualifies. A
        /// "PvPAttempt" inventory entry must exist.
        /// </summary>
        public bool HasAvailablePvPAttempt()
        {
            InventoryStateInfo pvpAttemptInventoryItem = GetPvPInventoryStateInfo();

            if (pvpAttemptInventoryItem.lastRechargeTime != null && timeService.HasReset(pvpAttemptInventoryItem.lastRechargeTime.Value, pvPRulesService.GetAttemptTicketResetHour()))
            {
                return true;
            }

            if (HasReachedDailyPvPAttemptLimit())
            {
                return false;
            }

            int remainingTimeInSecondsTillPvPRegen = GetRemainingTimeTillPvPAttemptRegen();

            if (remainingTimeInSecondsTillPvPRegen <= 0 || pvpAttemptInventoryItem.itemQuantity > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same daily arithmetic as the free store tickets, using the PvP maximum: the full maximum
        /// after a reset, otherwise the maximum minus regenerations, less one more when no attempt
        /// is held.
        /// </summary>
        public int GetRemainingPvpAttempts()
        {
            InventoryStateInfo pvpAttemptInventoryItem = GetPvPInventoryStateInfo();
            if (pvpAttemptInventoryItem.lastRechargeTime != null && timeService.HasReset(pvpAttemptInventoryItem.lastRechargeTime.Value, pvPRulesService.GetAttemptTicketResetHour()))
            {
                return pvPRulesService.GetMaxDailyPvPAttempts();
            }

            if (pvpAttemptInventoryItem.itemQuantity > 0)
            {
                return pvPRulesService.GetMaxDailyPvPAttempts() - pvpAttemptInventoryItem.regeneratedSinceLastReset;
            }
            else
            {
                return pvPRulesService.GetMaxDailyPvPAttempts() - pvpAttemptInventoryItem.regeneratedSinceLastReset - 1;
            }
        }

        /// <summary>
        /// Reached only with no reset, no held attempt, and a next regeneration that would meet the
        /// maximum. Example: max 5 and 4 regenerated → 1 + 4 &gt;= 5, so true.
        /// </summary>
        public bool HasReachedDailyPvPAttemptLimit()
        {
            InventoryStateInfo pvpAttemptInventoryItem = GetPvPInventoryStateInfo();

            if (pvpAttemptInventoryItem.lastRechargeTime != null && timeService.HasReset(pvpAttemptInventoryItem.lastRechargeTime.Value, pvPRulesService.GetAttemptTicketResetHour()))
            {
                return false;
            }

            if (pvpAttemptInventoryItem.itemQuantity > 0)
            {
                return false;
            }

            if (1 + pvpAttemptInventoryItem.regeneratedSinceLastReset >= pvPRulesService.GetMaxDailyPvPAttempts())
            {
                return true;
            }

            return false;
        }

        public int GetSimTickets()
        {
            return GetAmount("SimTicket");
        }

        /// <summary>
        /// After a reset, or with no inventory entry, a ticket with a resetHour gives maxDaily. A
        /// regenerating ticket starts at maxDaily minus regenerations; at 1 or less the held
        /// quantity is used instead. Otherwise interval ticks since recharge plus held tickets,
        /// capped at maxConcurrent, are subtracted, then the result is capped at maxConcurrent
        /// unless ignoreConcurrentLimit is set. Example: 10 max, 3 regenerated, 600-second
        /// interval, 1500 seconds elapsed, 1 held, cap 5 → 7 − 3 = 4.
        /// </summary>
        public int GetFreeTicketQuantity( string ticketCurrencyName, FreeTicket ticket, bool ignoreConcurrentLimit = false )
        {
            InventoryStateInfo inventoryStateInfo = GetInventoryStateInfo( ticketCurrencyName );
            int result = 0;
            bool freshStart = ( inventoryStateInfo != null ) 
                ? ( inventoryStateInfo.lastRechargeTime != null && timeService.HasReset( inventoryStateInfo.lastRechargeTime.Value, ticket.resetHour ) ) 
                : ( true );

            if( freshStart && !string.IsNullOrEmpty( ticket.resetHour ) )
            {
                result = ticket.maxDaily;
            }
            else if(ticket.regenIntervalSeconds != null)
            {
                result = ticket.maxDaily - inventoryStateInfo.regeneratedSinceLastReset;
                if(result <= 1)
                {
                    result = GetAmount( ticketCurrencyName );
                }
                else
                {
                    if( inventoryStateInfo.lastRechargeTime != null )
                    {
                        int validGeneratedCount = (int)(timeService.s.time - inventoryStateInfo.lastRechargeTime).Value.TotalSeconds / ticket.regenIntervalSeconds.Value;
                        validGeneratedCount += inventoryStateInfo.itemQuantity;
                        validGeneratedCount = Math.Min( validGeneratedCount, ticket.maxConcurrent );
                        result -= validGeneratedCount;
                    }
                    if( !ignoreConcurrentLimit )
                    {
                        result = Math.Min( result, ticket.maxConcurrent );
                    }
                }
            }
            else
            {
                result = GetAmount( ticketCurrencyName );
            }
            return result;
        }

        /// <summary>
        /// Missions without an attempt-limit ticket report 0. The inventory item is per campaign
        /// when tickets are shared, otherwise per mission.
        /// </summary>
        public int GetAttemptTicketsForMission( string missionID, bool ignoreConcurrentLimit = false )
        {
            FreeTicket ticket = campaignService.GetMissionAttemptLimitTicket( missionID );
            if( ticket == null )
            {
                return 0;
            }

            string inventoryName;
            CampaignDefinitionInfo campaign = campaignService.GetCampaignForMission( missionID );
            if (campaign.attemptTicketsAreShared)
            {
                inventoryName = MonocleGameConstants.GetMissionAttemptName(campaign.id);
            }
            else
            {
                inventoryName = MonocleGameConstants.GetMissionAttemptName( missionID );
            }

            return GetFreeTicketQuantity( inventoryName, ticket, ignoreConcurrentLimit );
        }

        public int GetPvPTrophies()
        {
            return GetAmount("PvPTrophy");
        }

        /// <summary>
        /// Promotion threshold of the tier at islandPvPTier + 1, or -1 when the rules service has
        /// no tier there.
        /// </summary>
        public int GetMaxPvPTrophies()
        {
            int maxTrophies = -1;
            IslandTierDefinition tier = islandPvpRulesService.GetIslandTier(defaultPlayerModel.islandPvPTier + 1);

            if (tier != null)
            {
                maxTrophies = tier.promotionTrophyThreshold;
            }

            return maxTrophies;
        }

        public int GetPvPPoints()
        {
            return GetAmount("PvPPoint");
        }

        public int GetGuildCurrency()
        {
            return GetAmount("GuildCurrency");
        }

        public int GetAllyPoints()
        {
            return GetAmount("AllyPoint");
        }

        /// <summary>
        /// Basic energy, which is regenerated and capped at the maximum, plus bonus energy, which
        /// is not capped.
        /// </summary>
        public int GetEnergy()
        {
            int energy = GetEnergyWithoutBonus();

            if (defaultPlayerModel != null)
            {
                energy += GetAmount(MonocleGameConstants.GetBonusEnergyItemName());
            }

            return energy;
        }

        /// <summary>
        /// Computed rather than stored: the held quantity plus one point per full regen interval
        /// since lastRechargeTime, clamped to 0..GetMaxEnergy(). Example: 12 held, a 300-second
        /// interval and 1000 seconds elapsed give 12 + 3 = 15. A non-positive interval adds
        /// nothing, and a missing "Energy" entry gives 0.
        /// </summary>
        public int GetEnergyWithoutBonus()
        {
            int result = 0;
            if (defaultPlayerModel != null && playerRulesService != null)
            {
                InventoryStateInfo energyInfo = GetInventoryStateInfo("Energy");
                if (energyInfo != null)
                {
                    int itemQty = energyInfo.itemQuantity;

                    int regen = 0;
                    if (energyInfo.lastRechargeTime != null)
                    {
                        DateTime lastRechargeTimeFs = energyInfo.lastRechargeTime.Value;

                        TimeSpan diff = timeService.s.time - lastRechargeTimeFs;

                        int diffInSeconds = (int)diff.TotalSeconds;
                        int basicEnergyRegenIntervalSeconds = playerRulesService.GetBasicEnergyRegenIntervalSeconds();

                        if (basicEnergyRegenIntervalSeconds > 0)
                        {
                            regen = diffInSeconds / basicEnergyRegenIntervalSeconds;
                        }
                    }

                    result = itemQty + regen;

                    result = Mathf.Clamp(result, 0, GetMaxEnergy());

                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Base plus level times the per-level gain; for example, base 30, gain 1 and level 12 give
        /// 42.
        /// </summary>
        public int GetMaxEnergy()
        {
            return playerRulesService.GetBasicEnergyMax() + (GetPlayerLevel() * playerRulesService.GetBasicEnergyMaxGainPerLevel());
        }

        /// <summary>
        /// Counts one interval per missing point from lastRechargeTime, or from now when no
        /// recharge time is known. Example: max 40, stored 37 and a 300-second interval give
        /// lastRechargeTime + 900 seconds. Returns null when the stored quantity is already at the
        /// maximum or the estimate is not in the future.
        /// </summary>
        public DateTime? GetEnergyIsFullAtTime()
        {
            DateTime currentTime = timeService.s.time;
            int maxEnergy = GetMaxEnergy();

            InventoryStateInfo energyInfo = GetInventoryStateInfo("Energy");
            int currentEnergy = energyInfo == null ? 0 : energyInfo.itemQuantity;
            if (currentEnergy >= maxEnergy) return null;

            int remainingEnergySlots = maxEnergy - currentEnergy;
            DateTime lastRechargeTimeFs = energyInfo != null && energyInfo.lastRechargeTime != null
                ? energyInfo.lastRechargeTime.Value
                : currentTime;
            int basicEnergyRegenIntervalSeconds = playerRulesService.GetBasicEnergyRegenIntervalSeconds();

            // estimate when! ( it's approximate due to non-linear regen across leveling depending on ftue/events )
            DateTime potentialEnergyFullTime = lastRechargeTimeFs
                .AddSeconds(remainingEnergySlots * basicEnergyRegenIntervalSeconds);

            return potentialEnergyFullTime <= currentTime
                ? null
                : (DateTime?)potentialEnergyFullTime;
        }

        /// <summary>
        /// Returns the first next date any store elements reset allowing for a free purchase.
        /// </summary>
        /// <returns>The next free store item at time.</returns>
        public DateTime? GetNextFreeStoreItemAtTime()
        {
            // Returns null without a store service or pack-store list. For each item whose current
            // cost options include a "FREE_TICKET" currency, GetInventoryItemType1Status decides
            // the wait: regenerating tickets end at recharge plus interval, and pending ones at
            // the ticket's resetHour. Available tickets add nothing. That status call can also
            // update the ticket's inventory. The earliest positive candidate wins, and any
            // exception, such as an unknown ticket item, is logged and yields null.
            List<StoreDefinitionInfo> sdiList = storeDefinitionService == null
                ? null
                : storeDefinitionService.GetItemListForStoreID("packStore");
            if (sdiList == null || sdiList.Count < 1) return null;

            DateTime? nextFreeStoreItemAtTime = null;
            try
            {
                foreach (var store in sdiList)
                {
                    var ft = store.GetCostOptions(GetAmountPurchasedToday(store))
                        .FirstOrDefault(c => c.currency.StartsWith("FREE_TICKET"));
                    if (ft == null) continue;

                    var ftInventory = GetInventoryStateInfo(ft.currency);
                    var status = GetInventoryItemType1Status(ft.currency, store.freeTicket);

                    TimeSpan timeTillNextReset = TimeSpan.Zero;
                    switch (status)
                    {
                        case INVENTORY_ITEM_STATUS.REGENERATING:
                            if (store.freeTicket.regenIntervalSeconds != null)
                            {
                                var regenFinishesAt = ftInventory.lastRechargeTime.Value
                                    .Add(new TimeSpan(0, 0, store.freeTicket.regenIntervalSeconds.Value));
                                timeTillNextReset = timeService.GetTimeLeftTillNextReset(regenFinishesAt);
                            }
                            break;
                        case INVENTORY_ITEM_STATUS.PENDING_RESET:
                            timeTillNextReset = timeService.GetTimeLeftTillNextReset(store.freeTicket.resetHour);
                            break;
                        case INVENTORY_ITEM_STATUS.AVAILABLE:
                        case INVENTORY_ITEM_STATUS.RESTING:
                            break;
                    }

                    if (timeTillNextReset > TimeSpan.Zero)
                    {
                        DateTime candidateResetTime = timeService.s.time.Add(timeTillNextReset);
                        if (nextFreeStoreItemAtTime == null || candidateResetTime < nextFreeStoreItemAtTime.Value)
                            nextFreeStoreItemAtTime = candidateResetTime;
                    }
                }
                return nextFreeStoreItemAtTime;
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Error trying to find next free item time: {0}", e);
                return null;
            }
        }

        /// <summary>
        /// Clears all daily purchase counts once the midnight reset has passed since the recorded
        /// reset date, and records the new date. If no date is stored, nothing is cleared. Getters
        /// call this but incrementers don't, so after a reset boundary a getter must run before an
        /// increment for that increment to be kept.
        /// </summary>
        private void CheckForDailyPurchaseReset()
        {
            if (defaultPlayerModel.lastDailyPurchaseCountResetDate != null)
            {
                if (timeService.HasReset(defaultPlayerModel.lastDailyPurchaseCountResetDate.Value, "00:00:00"))
                {
                    defaultPlayerModel.dailyPurchaseCounts.Clear();
                    defaultPlayerModel.lastDailyPurchaseCountResetDate = timeService.s.time;
                }
                // else do nothing..
                // these values are built / persistent
                // throughout this game session 
                // lastDailyPurchaseCountResetDate 
                // and
                // dailyPurchaseCounts
            }
        }

        /// <summary>
        /// The fixed keys "pvpHurry" and "pvpReset" share dailyPurchaseCounts with the store and
        /// ticket keys, so the same daily reset clears them.
        /// </summary>
        public void IncreasePvPHurryAmountPurchasedToday()
        {
            string storeCountKey = "pvpHurry";
            if (defaultPlayerModel.dailyPurchaseCounts.ContainsKey(storeCountKey))
            {
                defaultPlayerModel.dailyPurchaseCounts[storeCountKey]++;
            }
            else
            {
                defaultPlayerModel.dailyPurchaseCounts.Add(storeCountKey, 1);
            }
        }

        public int GetPvPHurryAmountPurchasedToday()
        {
            CheckForDailyPurchaseReset();
            string storeCountKey = "pvpHurry";
            if (defaultPlayerModel.dailyPurchaseCounts.ContainsKey(storeCountKey))
            {
                return defaultPlayerModel.dailyPurchaseCounts[storeCountKey];
            }
            return 0;
        }

        public void IncreasePvPDailyResetAmountPurchasedToday()
        {
            string storeCountKey = "pvpReset";
            if (defaultPlayerModel.dailyPurchaseCounts.ContainsKey(storeCountKey))
            {
                defaultPlayerModel.dailyPurchaseCounts[storeCountKey]++;
            }
            else
            {
                defaultPlayerModel.dailyPurchaseCounts.Add(storeCountKey, 1);
            }
        }

        public int GetPvPDailyResetAmountPurchasedToday()
        {
            CheckForDailyPurchaseReset();
            string storeCountKey = "pvpReset";
            if (defaultPlayerModel.dailyPurchaseCounts.ContainsKey(storeCountKey))
            {
                return defaultPlayerModel.dailyPurchaseCounts[storeCountKey];
            }
            return 0;
        }

        /// <summary>
        /// Store counters are keyed by GetStoreCountKey(productID). Lifetime counts use the same
        /// key in a separate dictionary that this class never clears.
        /// </summary>
        public void IncreaseAmountPurchasedToday(StoreDefinitionInfo sdi)
        {
            var storeCountKey = MonocleGameConstants.GetStoreCountKey(sdi.productID);
            if (defaultPlayerModel.dailyPurchaseCounts.ContainsKey(storeCountKey))
            {
                defaultPlayerModel.dailyPurchaseCounts[storeCountKey]++;
            }
            else
            {
                defaultPlayerModel.dailyPurchaseCounts.Add(storeCountKey, 1);
            }
        }

        public void IncreaseNumberOfLifetimePurchases(StoreDefinitionInfo sdi)
        {
            var storeCountKey = MonocleGameConstants.GetStoreCountKey(sdi.productID);
            if (defaultPlayerModel.lifetimePurchaseCounts.ContainsKey(storeCountKey))
            {
                defaultPlayerModel.lifetimePurchaseCounts[storeCountKey]++;
            }
            else
            {
                defaultPlayerModel.lifetimePurchaseCounts.Add(storeCountKey, 1);
            }
        }

        public int GetNumberOfLifetimePurchases(StoreDefinitionInfo sdi)
        {
            var storeCountKey = MonocleGameConstants.GetStoreCountKey(sdi.productID);
            if (defaultPlayerModel.lifetimePurchaseCounts.ContainsKey(storeCountKey))
            {
                return defaultPlayerModel.lifetimePurchaseCounts[storeCountKey];
            }
            return 0;
        }

        public int GetShipmentAmountPurchasedToday(StoreDefinitionListInfo shipmentsStoreInfo)
        {
            CheckForDailyPurchaseReset();
            var shipmentsStoreCountKey = MonocleGameConstants.GetShipmentsCountKey(shipmentsStoreInfo.id);
            if (defaultPlayerModel.dailyPurchaseCounts.ContainsKey(shipmentsStoreCountKey))
            {
                return defaultPlayerModel.dailyPurchaseCounts[shipmentsStoreCountKey];
            }
            return 0;
        }

        /// <summary>
        /// Keyed per campaign when tickets are shared, otherwise per mission, matching how
        /// GetAttemptTicketsForMission names the inventory item.
        /// </summary>
        public void IncreaseAttemptTicketAmountPurchasedToday( string missionID )
        {
            string attemptTicketKey;
            CampaignDefinitionInfo campaign = campaignService.GetCampaignForMission( missionID );
            if (campaign.attemptTicketsAreShared)
            {
                attemptTicketKey = MonocleGameConstants.GetAttemptTicketResetCountKey(campaign.id);
            }
            else
            {
                attemptTicketKey = MonocleGameConstants.GetAttemptTicketResetCountKey( missionID );
            }

            if( defaultPlayerModel.dailyPurchaseCounts.ContainsKey( attemptTicketKey ) )
            {
                defaultPlayerModel.dailyPurchaseCounts[attemptTicketKey]++;
            }
            else
            {
                defaultPlayerModel.dailyPurchaseCounts.Add( attemptTicketKey, 1 );
            }
        }

        public int GetAttemptTicketAmountPurchasedToday( string missionID )
        {
            CheckForDailyPurchaseReset();
            string attemptTicketKey;
            CampaignDefinitionInfo campaign = campaignService.GetCampaignForMission( missionID );
            if (campaign.attemptTicketsAreShared)
            {
                attemptTicketKey = MonocleGameConstants.GetAttemptTicketResetCountKey(campaign.id);
            }
            else
            {
                attemptTicketKey = MonocleGameConstants.GetAttemptTicketResetCountKey( missionID );
            }

            if( defaultPlayerModel.dailyPurchaseCounts.ContainsKey( attemptTicketKey ) )
            {
                return defaultPlayerModel.dailyPurchaseCounts[attemptTicketKey];
            }
            return 0;
        }

        public void IncreaseShipmentAmountPurchasedToday(StoreDefinitionListInfo shipmentsStoreInfo)
        {
            var shipmentsStoreCountKey = MonocleGameConstants.GetShipmentsCountKey(shipmentsStoreInfo.id);
            if (defaultPlayerModel.dailyPurchaseCounts.ContainsKey(shipmentsStoreCountKey))
            {
                defaultPlayerModel.dailyPurchaseCounts[shipmentsStoreCountKey]++;
            }
            else
            {
                defaultPlayerModel.dailyPurchaseCounts.Add(shipmentsStoreCountKey, 1);
            }
        }

        /// <summary>
        /// Used by ShouldPlayerSeeStoreItem and GetNextFreeStoreItemAtTime to choose cost options
        /// for today's purchase count.
        /// </summary>
        public int GetAmountPurchasedToday(StoreDefinitionInfo sdi)
        {
            CheckForDailyPurchaseReset();
            var storeCountKey = MonocleGameConstants.GetStoreCountKey(sdi.productID);
            if (defaultPlayerModel.dailyPurchaseCounts.ContainsKey(storeCountKey))
            {
                return defaultPlayerModel.dailyPurchaseCounts[storeCountKey];
            }
            return 0;
        }

        public int GetGold()
        {
            return GetAmount("Gold");
        }

        public string GetPlayerName()
        {
            return defaultPlayerModel.playerInfo.name;
        }

        public string GetPlayerID()
        {
            return defaultPlayerModel.playerInfo.id;
        }

        public PlayerInfo GetPlayerInfo()
        {
            return defaultPlayerModel.playerInfo;
        }

        public int GetNumPlayersInGuild()
        {
            int numPlayers = 0;

            if (defaultPlayerModel.guildInfo != null)
            {
                numPlayers = defaultPlayerModel.guildInfo.memberCount;
            }

            return numPlayers;
        }

        /// <summary>
        /// The owner counts as an admin; otherwise the player id is matched against the admin list.
        /// </summary>
        public bool IsPlayerGuildAdmin()
        {
            if (defaultPlayerModel.guildInfo == null)
            {
                return false;
            }

            if (this.IsGuildOwner())
            {
                // owner is a de facto admin
                return true;
            }

            foreach(PlayerInfo admin in defaultPlayerModel.guildInfo.admins)
            {
                if(admin.id.Equals(defaultPlayerModel.playerInfo.id))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsGuildOwner()
        {
            if (defaultPlayerModel.guildInfo == null)
            {
                return false;
            }

            if (defaultPlayerModel.guildInfo.owner.id.Equals(defaultPlayerModel.playerInfo.id))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads requests without a null check whenever a guild exists.
        /// </summary>
        public int GetNumberOfGuildInviteRequests()
        {
            if (HasGuild())
            {
                return defaultPlayerModel.guildInfo.requests.Count;
            }
            return 0;
        }

        /// <summary>
        /// Removes every invitation addressed to this player id. Without a guild it does nothing.
        /// </summary>
        public void RemoveInviteeFromGuildInfo(PlayerInfo player)
        {
            if (defaultPlayerModel.guildInfo != null)
            {
                defaultPlayerModel.guildInfo.invitations.RemoveAll(invite => invite.invitee.id == player.id);
            }
        }

        public bool HasGuild()
        {
            return !(defaultPlayerModel.guildInfo == null);
        }

        public GuildInfo GetPlayerGuildInfo()
        {
            return defaultPlayerModel.guildInfo;
        }

        /// <summary>
        /// Completed means the mission has at least one star.
        /// </summary>
        public bool HasCompletedMission(string missionID)
        {
            MissionStateInfo result = GetMission(missionID);
            if (result != null && result.stars > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// These go through GetQuestProgressInfo, so recurring resets are applied and written back
        /// before the flags are read.
        /// </summary>
        public bool HasCompletedQuest(string questID)
        {
            QuestProgressInfo result = GetQuestProgressInfo(questID);
            if (result != null && result.isCompleted)
            {
                return true;
            }
            return false;
        }

        public bool HasClaimedQuest(string questID)
        {
            QuestProgressInfo result = GetQuestProgressInfo(questID);
            if (result != null && result.isClaimed)
            {
                return true;
            }
            return false;
        }

        public bool CanClaimQuest(string questID)
        {
            QuestProgressInfo result = GetQuestProgressInfo(questID);
            if (result != null && !result.isClaimed && result.isCompleted)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts completed, unclaimed guild task reward quests. GetGuildBadgeValue only checks
        /// whether this is above zero.
        /// </summary>
        public int CountClaimableQuestRewards()
        {
            var questRewards = questDefinitionService.GetAllQuestTaskRewardDefinitions();
            int result = 0;

            foreach (QuestDefinitionInfo def in questRewards)
            {
                var questInfo = GetQuestProgressInfo(def.id);
                if (questInfo != null && !questInfo.isClaimed && questInfo.isCompleted)
                {
                    ++result;
                }
            }

            return result;
        }

        public int GetPlayerLevel()
        {
            return defaultPlayerModel.playerInfo.level;
        }

        /// <summary>
        /// Uses the server's level snapshot until one day after dailyQuestPlayerLevelLastReset,
        /// inclusive, and the live player level after that. The reset date is read with .Value, so
        /// it must be set.
        /// </summary>
        public int GetPlayerDailyQuestLevel()
        {
            if (timeService.s.time <= defaultPlayerModel.dailyQuestPlayerLevelLastReset.Value.AddDays(1))
            {
                return defaultPlayerModel.dailyQuestPlayerLevel;
            }

            return GetPlayerLevel();
        }

        public string GetPlayerFriendCode()
        {
            return defaultPlayerModel.playerInfo.friendCode;
        }

        /// <summary>
        /// The character level cap equals the player level.
        /// </summary>
        public int GetMaxCharacterLevel()
        {
            return GetPlayerLevel();
        }

        /// <summary>
        /// Sums the equipment-inclusive ratings of the squad from GetPrevCharactersUsedForPvP,
        /// skipping null slots for cards no longer owned.
        /// </summary>
        public int GetPvPRating()
        {
            int result = 0;
            List<CardStateInfo> cards = GetPrevCharactersUsedForPvP();
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i] != null)
                {
                    result += cards[i].GetRatingWithEquipment();
                }
            }
            return result;
        }

        /// <summary>
        /// Marks the player registered and stores the initial rank, territory, a copy of the squad
        /// and the territory set names from the response.
        /// </summary>
        public void PlayerHasRegisteredForIslandPvP(RegisterForPvpResponse response)
        {
            defaultPlayerModel.playerInfo.isRegisteredForIslandPvP = true;
            UpdatePlayerIslandPvPLeaderboardRank(response.initialRank, response.initialIslandTerritoryName);
            UpdatePlayerPriorPvPSquad(response.initialPvpSquad);
            setRulesService.UpdateSetNamesForTerritories(response.setsByTerritory);
        }

        public void SetPlayerUnregisteredForIslandPvP()
        {
            defaultPlayerModel.playerInfo.isRegisteredForIslandPvP = false;
        }

        public long GetPlayerIslandPvPRank()
        {
            return defaultPlayerModel.islandPvPRank;
        }

        public string GetPlayerIslandPvPTerritoryName()
        {
            return defaultPlayerModel.islandPvPTerritoryName;
        }

        public void UpdatePlayerIslandPvPLeaderboardRank(long newRank, string territoryName)
        {
            defaultPlayerModel.islandPvPRank = newRank;
            defaultPlayerModel.islandPvPTerritoryName = territoryName;
        }

        /// <summary>
        /// Dispatches pvpIslandChangedSignal after storing the values; the collection full-at time
        /// is left unchanged here.
        /// </summary>
        public void SetPlayerIslandPvPTierAndShard(int tier, long shardID, string tierVersion)
        {
            defaultPlayerModel.islandPvPTier = tier;
            defaultPlayerModel.islandPvPShardID = shardID;
            defaultPlayerModel.islandPvPTierVersion = tierVersion;

            pvpIslandChangedSignal.Dispatch();
        }

        /// <summary>
        /// Also stores fullAtTime, which GetArenaBadgeValue compares with timeService.s.time.
        /// </summary>
        public void UpdatePlayerIslandPvpRewardStateInfo(IslandPvpRewardStateInfo rewardState)
        {
            defaultPlayerModel.islandPvPTier = rewardState.currentIslandTierNumber;
            defaultPlayerModel.islandPvPShardID = rewardState.currentIslandShardID;
            defaultPlayerModel.islandPvPTierVersion = rewardState.currentIslandTierVersion;
            defaultPlayerModel.islandPvPCollectionFullAtTime = rewardState.fullAtTime;

            pvpIslandChangedSignal.Dispatch();
        }

        public int GetPlayerIslandPvPTier()
        {
            return defaultPlayerModel.islandPvPTier;
        }

        /// <summary>
        /// The localization key is "kLang_PvP.TierName" followed by the tier number.
        /// </summary>
        public string GetPlayerTierName()
        {
            return LocalizationManager.GetInstance().GetString("kLang_PvP.TierName" + GetPlayerIslandPvPTier());
        }

        public long GetPlayerIslandPvPShardID()
        {
            return defaultPlayerModel.islandPvPShardID;
        }

        public string GetPlayerIslandPvPTierVersion()
        {
            return defaultPlayerModel.islandPvPTierVersion;
        }

        public DateTime? GetPlayerIslandPvPCollectionFullAtTime()
        {
            return defaultPlayerModel.islandPvPCollectionFullAtTime;
        }

        public List<PvpLeaderboardEntryInfo> GetTopLeaderboardEntries()
        {
            return defaultPlayerModel.topLeaderboardEntries;
        }

        /// <summary>
        /// Refills the existing list, so earlier references from GetTopLeaderboardEntries see the
        /// new entries.
        /// </summary>
        public void UpdatePlayerPvPTopLeaderboards(List<PvpLeaderboardEntryInfo> newTopLeaderboardEntries)
        {
            defaultPlayerModel.topLeaderboardEntries.Clear();
            defaultPlayerModel.topLeaderboardEntries.AddRange(newTopLeaderboardEntries);
        }

        public bool IsPlayerRegisteredForIslandPvP()
        {
            return defaultPlayerModel.playerInfo.isRegisteredForIslandPvP;
        }

        /// <summary>
        /// Returns currentBattle from the last full load, or null after ClearPlayerBattleInfo.
        /// </summary>
        public BattleInfo GetPlayerPreviousBattleInfo()
        {
            return defaultPlayerModel.playerInfo.currentBattle;
        }

        public void ClearPlayerBattleInfo()
        {
            defaultPlayerModel.playerInfo.currentBattle = null;
        }

        /// <summary>
        /// Returns false while any unconfirmed local change carries an XP delta, whatever the XP
        /// total. Otherwise it is true when XP left after spending reaches the next level's
        /// requirement.
        /// </summary>
        public bool CanPlayerLevelUp()
        {
            foreach (var pair in localChangesList)
            {
                foreach (var delta in pair.Value.GetInventoryDeltas())
                {
                    if (delta.itemName.Equals("XP"))
                    {
                        return false;
                    }
                }
            }

            int currentXP = GetPlayerXP();
            int currentLevel = GetPlayerLevel();
            int neededXP = playerRulesService.GetNeededXPForLevel(currentLevel + 1);
            if (currentXP >= neededXP)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Classifies a free-ticket item and may update it in place. Below maxConcurrent, with a
        /// recharge time and regenerations below maxDaily - 1, an unfinished regen returns
        /// REGENERATING, and a finished one is applied locally. Then, with no daily regenerations
        /// left, it returns PENDING_RESET before resetHour, or otherwise refills to maxDaily.
        /// Everything else is AVAILABLE; RESTING is never returned. Unknown currencies throw.
        /// </summary>
        public INVENTORY_ITEM_STATUS GetInventoryItemType1Status(string currencyName, FreeTicket ft = null )
        {
            InventoryStateInfo freeTicketInventoryItem = GetInventoryStateInfo(currencyName);
            //Type1 Item check
            if (freeTicketInventoryItem != null)
            {
                if (ft != null)
                {
                    if (freeTicketInventoryItem.itemQuantity < ft.maxConcurrent)
                    {
                        if (freeTicketInventoryItem.lastRechargeTime.HasValue && freeTicketInventoryItem.regeneratedSinceLastReset < (ft.maxDaily - 1))
                        {
                            if (ft.regenIntervalSeconds != null)
                            {
                                DateTime regenFinishesAt = freeTicketInventoryItem.lastRechargeTime.Value.Add(new TimeSpan(0, 0, ft.regenIntervalSeconds.Value));
                                TimeSpan timeTillNextReset = timeService.GetTimeLeftTillNextReset(regenFinishesAt);

                                if (timeTillNextReset > TimeSpan.Zero)
                                {
                                    return INVENTORY_ITEM_STATUS.REGENERATING;
                                }
                                else
                                {
                                    Debug.Log("Adjusting currency level in client - Regen Timer timed out");
                                    freeTicketInventoryItem.itemQuantity++;
                                    freeTicketInventoryItem.regeneratedSinceLastReset++;
                                    freeTicketInventoryItem.lastRechargeTime = timeService.s.time;
                                }
                            }
                        }
                    }
                    if (GetRemainingFreeStoreTickets(currencyName, ft) == 0)
                    {
                        TimeSpan timeTillNextReset = timeService.GetTimeLeftTillNextReset(ft.resetHour);

                        if (timeTillNextReset > TimeSpan.Zero)
                        {
                            return INVENTORY_ITEM_STATUS.PENDING_RESET;
                        }
                        else
                        {
                            Debug.Log("Adjusting daily reset");

                            freeTicketInventoryItem.itemQuantity = ft.maxDaily;
                            freeTicketInventoryItem.regeneratedSinceLastReset = 0;
                            freeTicketInventoryItem.lastRechargeTime = null;
                        }
                    }
                }
                return INVENTORY_ITEM_STATUS.AVAILABLE;
            }
            throw new Exception("Invalid currency ! ( " + currencyName + ")");
        }

        /// <summary>
        /// "Gem" is the sum of earned and paid gems; any other name is a direct inventory lookup
        /// that gives 0 when absent.
        /// </summary>
        public int GetAmount(String currencyName)
        {
            if (currencyName == "Gem")
            {
                return GetGems();
            }

            return GetAmountRaw(currencyName);
        }

        int GetAmountRaw(String currencyName)
        {
            InventoryStateInfo current = GetInventoryStateInfo(currencyName);
            if (current != null)
            {
                return current.itemQuantity;
            }
            return 0;
        }

        public string GetFormattedAmount(String currencyName)
        {
            return MonocleGameConstants.FormatLargeNumberWithUnits(GetAmount(currencyName));
        }

        /// <summary>
        /// Local changes keyed by change id. Entries are added by
        /// AddInventoryItemsToPlayerInventoryLocal, removed on validation, cleared by a full reload
        /// and read by CanPlayerLevelUp.
        /// </summary>
        private Dictionary<Guid, PlayerModelChangesLocal> localChangesList = new Dictionary<Guid, PlayerModelChangesLocal>();


        /// <summary>
        /// Channel the player last opened; messages arriving on it are not counted as missed.
        /// </summary>
        private ChatViewModes lastUsedChatViewMode;
        private PvpActivityLogEntryInfo lastPvpLogEntry;
        /// <summary>
        /// Time of the last poll or newest log entry. It holds default(DateTime) until first set,
        /// so the first refresh after registration polls at once.
        /// </summary>
        private DateTime lastPvpActivityLogUpdate;

        /// <summary>
        /// Badge counts for guild chat messages that arrived while another channel was active. They
        /// reset when the channel is opened, through the Clear methods, or on a full reload.
        /// </summary>
        private int missedGuildMessages;
        private int missedGuildAdminMessages;

        private string findItemId;
        private int findItemQuantity;

        private string lastSuccessfulMissionId;


        /// <summary>
        /// Ignores ids the campaign service does not know, keeping the previous id.
        /// </summary>
        public void RecordLastMissionSuccessful(string missionId)
        {
            if (campaignService.GetMissionInfo(missionId) != null)
            {
                lastSuccessfulMissionId = missionId;
            }
        }
        public string GetLastMissionSuccessful()
        {
            return lastSuccessfulMissionId;
        }

        /// <summary>
        /// Anonymous auth always counts as bound; types not listed do not.
        /// </summary>
        public bool IsBoundToPlatform(AuthRequest.AuthType type)
        {
            switch (type)
            {
                case AuthRequest.AuthType.FACEBOOK:
                    return defaultPlayerModel.isBoundToFacebook;
                case AuthRequest.AuthType.GOOGLE_PLAY:
                    return defaultPlayerModel.isBoundToGPGS;
                case AuthRequest.AuthType.GAME_CENTER:
                    return defaultPlayerModel.isBoundToGameCenter;
                case AuthRequest.AuthType.ANONYMOUS:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only the three external providers are stored; any other type, including anonymous, is
        /// ignored.
        /// </summary>
        public void SetIsBoundToPlatform(AuthRequest.AuthType type, bool isBound)
        {
            switch (type)
            {
                case AuthRequest.AuthType.FACEBOOK:
                    defaultPlayerModel.isBoundToFacebook = isBound;
                    break;
                case AuthRequest.AuthType.GOOGLE_PLAY:
                    defaultPlayerModel.isBoundToGPGS = isBound;
                    break;
                case AuthRequest.AuthType.GAME_CENTER:
                    defaultPlayerModel.isBoundToGameCenter = isBound;
                    break;
            }
        }
    }
}
