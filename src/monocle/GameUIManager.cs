using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using System;
using Random = UnityEngine.Random;

namespace jalvabex.prirovex.monocle
{
    public class GameUIManager : View
    {
        /// <summary>
        /// Listens for the application pausing and resuming.
        /// </summary>
        private ApplicationPausedListener pauseListener;

        /// <summary>
        /// Last session start event.
        /// </summary>
        private DateTime? lastSessionStartEvent;

        /// <summary>
        /// Has checked for popup
        /// </summary>
        private bool checkedForPopup = false;

        /// <summary>
        /// Card info view reference.
        /// </summary>
        public CardInfoView cardInfoView;

        /// <summary>
        /// Campaign mission select view reference.
        /// </summary>
        public CampaignMissionSelectView CampaignMissionSelectView;

        /// <summary>
        /// Reward room view reference.
        /// </summary>
        public RewardRoomView RewardRoomView;

        /// <summary>
        /// Chat view reference
        /// </summary>
        public ChatView ChatView;

        /// <summary>
        /// Chat bar view reference.
        /// </summary>
        public ChatBarView ChatBarView;

        /// <summary>
        /// Events view reference.
        /// </summary>
        public EventsView eventsView;

        /// <summary>
        /// Store view reference.
        /// </summary>
        public StoreView StoreView;

        /// <summary>
        /// Shipments view reference.
        /// </summary>
        public ShipmentsView ShipmentsView;

        /// <summary>
        /// Training view reference.
        /// </summary>
        public TrainingView TrainingView;

        /// <summary>
        /// Squad selection view reference
        /// </summary>
        public SquadSelectionView SquadSelectionView;

        /// <summary>
        /// Inventory item find view reference
        /// </summary>
        public InventoryItemFindView inventoryItemFindView;

        /// <summary>
        /// Campaign view reference.
        /// </summary>
        public CampaignView CampaignView;

        /// <summary>
        /// Equipment details view reference.
        /// </summary>
        public EquipmentDetailsView EquipmentDetailsView;

        /// <summary>
        /// Debug commands view reference.
        /// </summary>
        public DebugCommandsView DebugCommandsView;

        /// <summary>
        /// Guild view reference.
        /// </summary>
        public GuildView GuildView;

        /// <summary>
        /// Collection view reference.
        /// </summary>
        public CollectionView CollectionView;

        /// <summary>
        /// Card details view reference.
        /// </summary>
        public CardDetailsView CardDetailsView;

        /// <summary>
        /// PvP view reference.
        /// </summary>
        public PvPView PvPView;

        /// <summary>
        /// 3D battle view reference.
        /// </summary>
        public BattleStageView battleStageView;

        /// <summary>
        /// Inbox view reference.
        /// </summary>
        public InboxView InboxView;

        /// <summary>
        /// Quest list view reference.
        /// </summary>
        public QuestsView QuestsView;

        /// <summary>
        /// Main menu view reference.
        /// </summary>
        public MainMenuView mainMenuView;

        /// <summary>
        /// Game HUD view reference.
        /// </summary>
        public HUDView hudView;

        /// <summary>
        /// Splash screen view reference.
        /// </summary>
        public SplashScreenView splashScreenView;

        /// <summary>
        /// Ui event system.
        /// </summary>
        [SerializeField]
        private EventSystem uiEventSystem;

        /// <summary>
        /// Ui canvas.
        /// </summary>
        [SerializeField]
        private Canvas uiCanvas;

        /// <summary>
        /// Views hidden together whenever one screen is shown; a view missing here stays visible
        /// when others open.
        /// </summary>
        protected List<HideableGameComponent> views = new List<HideableGameComponent>();
        protected List<ViewAndParamsPair> visibleComponents = new List<ViewAndParamsPair>();
        /// <summary>
        /// Back stack; the last entry is the current screen, and back navigation and the reported
        /// screen name read from it.
        /// </summary>
        public List<ViewAndParamsPair> viewQueue = new List<ViewAndParamsPair>();
        /// <summary>
        /// Views that hide the shared HUD because they have their own; used both when opening a
        /// view and when going back to it.
        /// </summary>
        protected List<HideableGameComponent> viewsWithSecondaryHUD = new List<HideableGameComponent>();
        /// <summary>
        /// Views for which back navigation shows the chat bar; the show methods for guild, PvP and
        /// inbox show it directly.
        /// </summary>
        protected List<HideableGameComponent> viewsWithChatBar = new List<HideableGameComponent>();
        /// <summary>
        /// Views that handle the hardware back key themselves, so Update leaves them alone.
        /// </summary>
        protected List<HideableGameComponent> viewsThatHandleNativeBackInput = new List<HideableGameComponent>();

        /// <summary>
        /// Dispatched to restart the client.
        /// </summary>
        [Inject]
        public RestartClientSignal restartClientSignal { get; set; }

        /// <summary>
        /// Dispatches a popup message with one button to continue.
        /// </summary>
        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        [Inject]
        public ShowForceUpgradePopupSignal<Action> showForceUpgradePopupSignal { get; set; }

        /// <summary>
        /// Dispatches a popup message with one button to continue.
        /// </summary>
        [Inject]
        public ShowSimpleMessagePopupSignal<PanelSimpleMessageOrgParams> showSimpleMessagePopupSignal { get; set; }

        /// <summary>
        /// Dispatched to show store panel.
        /// </summary>
        [Inject]
        public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }

        /// <summary>
        /// Dispatched to show shipments panel.
        /// </summary>
        [Inject]
        public ShowShipmentsViewSignal<ShipmentsViewParams> showShipmentsViewSignal { get; set; }

        /// <summary>
        /// Dispatched when the application is quitting.
        /// </summary>
        [Inject]
        public ApplicationIsQuittingSignal applicationIsQuittingSignal { get; set; }

        /// <summary>
        /// Injected configuration service.
        /// </summary>
        [Inject]
        public GameConfigurationService gameConfigurationService { get; set; }

        /// <summary>
        /// Injected analytics service.
        /// </summary>
        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        /// <summary>
        /// Injected ftue service.
        /// </summary>
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        /// <summary>
        /// Injected time service.
        /// </summary>
        [Inject]
        public TimeService timeService { get; set; }

        /// <summary>
        /// Injected game rules service.
        /// </summary>
        [Inject]
        public GameRulesService gameRulesService { get; set; }

        /// <summary>
        /// Injected service for getting event definitions.
        /// </summary>
        [Inject]
        public EventDefinitionsService eventDefinitionsService { get; set; }

        /// <summary>
        /// Injected engagement service.
        /// </summary>
        [Inject]
        public EngagementService engagementService { get; set; }

        /// <summary>
        /// Server service.
        /// </summary>
        [Inject]
        public IServerService serverService { get; set; }

        /// <summary>
        /// Sets that background to show / hide background.
        /// </summary>
        [Inject]
        public ShowBackgroundViewSignal<int> showBackgroundViewSignal { get; set; }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            // Add all views so we can collectively turn them off if necessary
            views.Add(eventsView);
            views.Add(StoreView);
            views.Add(ShipmentsView);
            views.Add(TrainingView);
            views.Add(SquadSelectionView);
            views.Add(inventoryItemFindView);
            views.Add(CampaignView);
            views.Add(EquipmentDetailsView);
            views.Add(DebugCommandsView);
            views.Add(GuildView);
            views.Add(CollectionView);
            views.Add(CardDetailsView);
            views.Add(ChatBarView);
            views.Add(PvPView);
            views.Add(battleStageView);
            views.Add(InboxView);
            views.Add(QuestsView);
            views.Add(mainMenuView);
            views.Add(cardInfoView);
            views.Add(CampaignMissionSelectView);
            views.Add(RewardRoomView);
            views.Add(ChatView);

            viewsWithSecondaryHUD.Add(CollectionView);
            viewsWithSecondaryHUD.Add(CampaignView);
            viewsWithSecondaryHUD.Add(CampaignMissionSelectView);
            viewsWithSecondaryHUD.Add(PvPView);
            viewsWithSecondaryHUD.Add(eventsView);
            viewsWithSecondaryHUD.Add(RewardRoomView);
            viewsWithSecondaryHUD.Add(StoreView);
            viewsWithSecondaryHUD.Add(ShipmentsView);
            viewsWithSecondaryHUD.Add(SquadSelectionView);
            viewsWithSecondaryHUD.Add(GuildView);
            viewsWithSecondaryHUD.Add(ChatView);
            viewsWithSecondaryHUD.Add(cardInfoView);
            viewsWithSecondaryHUD.Add(battleStageView);

            // Add all views that will show a chat bar with their default chat input embedded into the top of the view.
            viewsWithChatBar.Add(PvPView);
            viewsWithChatBar.Add(StoreView);
            viewsWithChatBar.Add(InboxView);
            viewsWithChatBar.Add(GuildView);

            // Add all views that will handle the native back button behavior
            viewsThatHandleNativeBackInput.Add(battleStageView);

            // This is what allows the game to be playable on the Nexus 10
			uiEventSystem.pixelDragThreshold = (int) (10f * uiCanvas.scaleFactor);
        }

        /// <summary>
        /// Handle signals after they are injected.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            // The listener lives on its own new GameObject, separate from this view, and its pause
            // and resume events drive session reporting.
            GameObject obj = new GameObject("PauseListener");
            pauseListener = obj.AddComponent<ApplicationPausedListener>();
            pauseListener.onApplicationWillPause += HandleApplicationWillPause;
            pauseListener.onApplicationWillResume += HandleApplicationWillResume;

            // The first session is timed from construction; later ones from each resume.
            lastSessionStartEvent = timeService.s.time;
        }

        /// <summary>
        /// Handles the application will pause.
        /// </summary>
        private void HandleApplicationWillPause()
        {
            int loadingTime = 0;
            string viewName = GetCurrentViewName(out loadingTime);

            // Session length is whole seconds since start or last resume, truncated toward zero;
            // with no start time it is reported as 0.
            long sessionTime = lastSessionStartEvent.HasValue
            ? (long)(timeService.s.time - lastSessionStartEvent.Value).TotalSeconds
            : 0;

            // As in the resume handler, nothing is sent before the server manager exists.
            if (serverService.GetServerManager() == null)
            {
                return;
            }

            serverService.GetServerManager().RecordSessionEnded(
                viewName,
                loadingTime,
                sessionTime,
                () =>
                {
                    Debug.Log("Record session ended event - OK");
                },
                (httpError, errResponse) =>
                {
                    // The failure callback reads errResponse.code and message, so it assumes a
                    // non-null error response.
                    Debug.LogWarningFormat("Record session ended event - FAIL {0} {1} {2}", httpError, errResponse.code, errResponse.message);
                });
        }

        /// <summary>
        /// Handles the application will resume.
        /// </summary>
        private void HandleApplicationWillResume()
        {
            // Resume restarts the session clock even if the server call below is skipped or fails,
            // so the next pause reports only the time since this resume.
            lastSessionStartEvent = timeService.s.time;

            // Notify the server that the session is resumed.
            if (serverService.GetServerManager() != null)
            {
                serverService.GetServerManager().RecordSessionResumed(
                    () =>
                    {
                        Debug.Log("Record session resumed event - OK");
                    },
                    (httpError, errResponse) =>
                    {
                        Debug.LogWarningFormat("Record session resumed event - FAIL {0} {1} {2}", httpError, errResponse.code, errResponse.message);
                    });
            }
        }

        /// <summary>
        /// Gets the name of the current view.
        /// </summary>
        /// <returns>The current view name.</returns>
        public string GetCurrentViewName(out int loadingTimeElapsed)
        {
            loadingTimeElapsed = 0;

            string viewName = String.Empty;

            // The reported name is the type name of the top of viewQueue; with an empty queue, the
            // main menu (which clears the queue) is checked next, and otherwise the app is treated
            // as still loading.
            if (this.viewQueue.Count > 0)
            {
                GameUIManager.ViewAndParamsPair viewParamPair = this.viewQueue[this.viewQueue.Count - 1];
                viewName = viewParamPair.view.GetType().Name;

                BattleStageView battleView = viewParamPair.view as BattleStageView;

                // While the battle loading panel is visible the screen is reported as "BattleLoad"
                // with its time shown, rounded up to whole seconds, e.g. 2.1 s becomes 3.
                if ((battleView != null) && this.battleStageView.loadingPanel.gameObject.activeSelf)
                {
                    viewName = "BattleLoad";

                    int loadingTimeTotal = (int)System.Math.Ceiling(this.battleStageView.loadingPanel.timeShownInSeconds);
                    loadingTimeElapsed = loadingTimeTotal;
                }
            }
            else if (this.mainMenuView.gameObject.activeSelf)
            {
                viewName = this.mainMenuView.GetType().Name;
            }
            else
            {
                viewName = "InitialLoad";

                int loadingTimeElapsed0 = 0;

                if (splashScreenView != null)
                {
                    loadingTimeElapsed0 = (int)System.Math.Ceiling(this.splashScreenView.timeShownInSeconds);
                }

                loadingTimeElapsed = loadingTimeElapsed0;
            }

            //EXCEPTION: If its actually part of FTUE, we log that as the page name instead
            FtueSequenceData activeFTUEScript = ftueManagerService.GetCurrentFtueSequence();
            // During an FTUE sequence the sequence name is appended, e.g. "CampaignView+FTUE_"
            // followed by the sequence name, so analytics tell tutorial screens from normal ones.
            if (this.ftueManagerService.IsInAnyPhase() && activeFTUEScript != null)
            {
                viewName += "+FTUE_" + this.ftueManagerService.GetCurrentFtueSequence().name;
            }

            return viewName;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        private void Update()
        {
            // Handle the Android native back button press
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // GetKeyDown is true only on the frame the key goes down, so this runs once per
                // press.
                bool handleBackButton = true;

                if (this.viewQueue.Count > 0)
                {
                    // If the view at the front of our queue indicates that it will handle the native
                    // back button press, then we will stand down and let the view handle the behavior
                    // for the native back button.
                    GameUIManager.ViewAndParamsPair viewParamPair =
                        this.viewQueue[this.viewQueue.Count - 1];

                    var menuComponent =
                        viewParamPair.view as HideableGameComponent;

                    // Views in viewsThatHandleNativeBackInput deal with the hardware back key
                    // themselves, so the manager does not pop them.
                    if (this.viewsThatHandleNativeBackInput.Contains(menuComponent))
                    {
                        handleBackButton = false;
                    }
                }

                // If the user is in the middle of an FTUE flow, we ignore the native back button.
                if (this.ftueManagerService.IsInMandatoryFlowPhase())
                {
                    handleBackButton = false;
                }

                if (handleBackButton)
                {
                    // Passing true restores the previous screen; the dismiss sound plays only when
                    // a screen was actually popped and shown.
                    bool viewWasPopped = NavBackButtonTriggered(true);

                    //Play a sound for back button
                    if (viewWasPopped)
                    {
                        AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the application quit event.
        /// </summary>
        private void OnApplicationQuit()
        {
            // The signal is checked for null because quit may happen before injection has set it.
            if (this.applicationIsQuittingSignal!=null) {
                this.applicationIsQuittingSignal.Dispatch();
            }
        }

        /// <summary>
        /// Init this instance.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Called when setup is detected.
        /// </summary>
        public void OnSetupDetected()
        {
            // Setup shows nothing: the empty list hides every registered view.
            this.visibleComponents.Clear();
            this.HideAllButSelected(this.visibleComponents);
        }

        public void OnStartDetected()
        {
            // Init runs before the main menu opens so that a subclass can prepare first.
            this.Init();
            this.OnShowMainMenuView(null);
        }

        /// <summary>
        /// Raises the show card info view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowCardInfoView(CardInfoViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.cardInfoView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.cardInfoView);
        }

        /// <summary>
        /// Raises the show campaign mission select view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowCampaignMissionSelectView(CampaignMissionSelectViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.CampaignMissionSelectView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.CampaignMissionSelectView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.CampaignMissionSelectView);
        }

        /// <summary>
        /// Raises the show reward room view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowRewardRoomView(RewardRoomViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.RewardRoomView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.RewardRoomView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.CampaignMissionSelectView);
        }

        /// <summary>
        /// Raises the show chat view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowChatView(ChatViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.ChatView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.ChatView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }
        
        /// <summary>
        /// Raises the show event view event.
        /// </summary>
        /// <param name="signalParams">Signal parameter</param>
        public void OnShowEventsView(EventsViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.eventsView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.eventsView);

             this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show store view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowStoreView(StoreViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.StoreView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.StoreView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the shipments view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowShipmentsView(ShipmentsViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.ShipmentsView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.ShipmentsView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Shows a view
        /// </summary>
        /// <param name="p">Params</param>
        protected void ShowView(IViewParams p)
        {
        }

        /// <summary>
        /// Raises the show training view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowTrainingView(TrainingViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.TrainingView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.TrainingView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show squad selection view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowSquadSelectionView(SquadSelectionViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.SquadSelectionView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.SquadSelectionView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show Inventory Item Find View event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowInventoryItemFindView(ShowInventoryItemFindViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.inventoryItemFindView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.inventoryItemFindView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show campaign view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowCampaignView(CampaignViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.CampaignView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.CampaignView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show equipment details view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowEquipmentDetailsView(EquipmentDetailsViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.EquipmentDetailsView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.EquipmentDetailsView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show debug commands view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowDebugCommandsView(NoParams signalParams)
        {
            // With the debug panel disabled, no view opens and the stack is left as it is, but the
            // menu background is still sent.
            if (this.gameConfigurationService.IsDebugPanelEnabled())
            {
                var viewAndParams = new ViewAndParamsPair(this.DebugCommandsView, signalParams);

                visibleComponents.Clear();
                visibleComponents.Add(viewAndParams);
                HideAllButSelected(visibleComponents);
                this.viewQueue.Add(viewAndParams);
                SetHudVisibleState(this.DebugCommandsView);
            }

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show guild view view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowGuildView(NoParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.GuildView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);

            // Don't pass the params in, because chat bar uses its own NoParams for hiding/showing the view
            this.ChatBarView.Show();

            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.GuildView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show chat bar view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowChatBarView(ChatBarViewParams signalParams)
        {
            if (signalParams != null)
            {
                if (signalParams.isVisible)
                {
                    this.ChatBarView.Show(signalParams);
                }
                else
                {
                    this.ChatBarView.Hide();
                }
            }
        }

        /// <summary>
        /// Raises the show card details view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowCardDetailsView(CardDetailsViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.CardDetailsView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.CardDetailsView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show collection view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowCollectionView(NoParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.CollectionView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.CollectionView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show PvP view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowPvPView(PvPViewParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.PvPView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);

            // Don't pass the params in, because chat bar uses its own NoParams for hiding/showing the view
            this.ChatBarView.Show();

            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.PvPView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.CampaignMissionSelectView);
        }

        /// <summary>
        /// Raises the show battle stage view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowBattleStageView(BattleStageViewParams signalParams)
        {
            // Remove servant squad select view from the view queue.
            if (this.viewQueue.Count > 0)
            {
                GameUIManager.ViewAndParamsPair viewParamPair = this.viewQueue[this.viewQueue.Count - 1];
                SquadSelectionView squadSelectView = viewParamPair.view as SquadSelectionView;
                if (squadSelectView != null)
                {
                    this.viewQueue.RemoveAt(this.viewQueue.Count - 1);
                }
            }

            var viewAndParams = new ViewAndParamsPair(this.battleStageView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.battleStageView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.CampaignMissionSelectView);
        }

        /// <summary>
        /// Raises the show inbox view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowInboxView(NoParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.InboxView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);

            // Don't pass the params in, because chat bar uses its own NoParams for hiding/showing the view
            this.ChatBarView.Show();

            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.InboxView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show quests view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowQuestsView(NoParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.QuestsView, signalParams);

            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);
            this.viewQueue.Add(viewAndParams);
            SetHudVisibleState(this.QuestsView);

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MenuView);
        }

        /// <summary>
        /// Raises the show main menu view event.
        /// </summary>
        /// <param name="signalParams">Signal parameters.</param>
        public void OnShowMainMenuView(NoParams signalParams)
        {
            var viewAndParams = new ViewAndParamsPair(this.mainMenuView, signalParams);

            // Opening the main menu resets the back stack, so it is always the root and is never
            // itself in viewQueue.
            this.viewQueue.Clear();
            visibleComponents.Clear();
            visibleComponents.Add(viewAndParams);
            HideAllButSelected(visibleComponents);

            // Don't pass the params in, because these modules use their own NoParams for hiding/showing the view
            this.QuestsView.Show();
            this.ChatBarView.Show();

            this.SetHudVisibleState(this.mainMenuView);

            // Check for startup popups if not in the middle of ftue.
            if (!this.ftueManagerService.IsInAnyPhase() && !checkedForPopup)
            {
                checkedForPopup = true;
                this.engagementService.CheckDecisionPoint(
                    "CheckPromoMessage");
            }

            this.showBackgroundViewSignal.Dispatch((int)GameFramework.BackgroundViewType.MainMenuView);
        }

        /// <summary>
        /// Methods that restart the client from a popup.
        /// </summary>
        public void OnConfUpgradeRquired()
        {
            OnClientRestartRequired("OnConfUpgradeRquired");
        }

        public void OnServerCommandFailed(string httpError, ErrorResponse errResp)
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString(
                "kLang_Error.ServerCommandFailedTitle");

            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString(
                "kLang_Error.ServerCommandFailedBody");

            if (gameConfigurationService.IsDebugPanelEnabled())
            {
                // The raw server message is added only in builds with the debug panel enabled.
                panelInfo.descriptionText += "\nDebug:" + errResp.message;
            }

            // Confirming this error restarts the client.
            panelInfo.callback = OnRestartMessageComplete;
            showPopup1Signal.Dispatch(panelInfo);
        }

        public void OnClientRestartRequired(string debugReason)
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString(
                "kLang_Error.UpdateRequired.Title");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString(
                "kLang_Error.UpdateRequired.Text");

            if (gameConfigurationService.IsDebugPanelEnabled())
            {
                panelInfo.descriptionText += "\n" + "DEBUG:" + debugReason;
            }

            panelInfo.callback = OnRestartMessageComplete;
            showPopup1Signal.Dispatch(panelInfo);
        }

        public void OnClientUpgradeRequired()
        {
            // Confirming the forced upgrade opens the store page instead of restarting.
            showForceUpgradePopupSignal.Dispatch(OnClientUpdateMessageComplete);
        }

        /// <summary>
        /// Navigates to a certain place within the game.
        /// </summary>
        /// <param name="screenName">Screen name.</param>
        /// <param name="viewParams">Parameters for the destination view.</param>
        public void OnNavigateDeepLink(string screenName, IViewParams viewParams)
        {
            // Split on '.' always returns at least one element, so screenPath[0] is safe, but a
            // null screenName throws here.
            string[] screenPath = screenName.Split(new char[] { '.' });

            switch (screenPath[0])
            {
                case "campaign":
                    // Each deep link first unwinds the whole back stack without showing the
                    // screens in between, so the target view becomes the only entry and back from
                    // it leads to the main menu. A view that returns false from
                    // OnNavBackButtonTriggered (EventsView closing its missions panel) is popped on
                    // the next pass.
                    while (this.viewQueue.Count > 0)
                    {
                        this.NavBackButtonTriggered(false);
                    }

                    this.OnShowCampaignView(viewParams as CampaignViewParams);
                    break;

                case "guild":
                    while (this.viewQueue.Count > 0)
                    {
                        this.NavBackButtonTriggered(false);
                    }
             
                    this.OnShowGuildView(viewParams as NoParams);
                    break;

                case "collection":
                    while (this.viewQueue.Count > 0)
                    {
                        this.NavBackButtonTriggered(false);
                    }

                    this.OnShowCollectionView(viewParams as NoParams);
                    break;

                case "cardDetails":
                    while (this.viewQueue.Count > 0)
                    {
                        this.NavBackButtonTriggered(false);
                    }

                    this.OnShowCardDetailsView(viewParams as CardDetailsViewParams);
                    break;

                case "pvp":
                    // When PvP is disabled, the stack is left as it is and only a notice popup is
                    // shown.
                    if (this.gameRulesService.IsPvpEnabled())
                    {
                        while (this.viewQueue.Count > 0)
                        {
                            this.NavBackButtonTriggered(false);
                        }

                        this.OnShowPvPView(viewParams as PvPViewParams);
                    }
                    else
                    {
                        Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
                        panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                        panelInfo.titleText = LocalizationManager.GetInstance().GetString(
                            "kLang_PvP.DisabledTitle");
                        panelInfo.descriptionText = LocalizationManager.GetInstance().GetString(
                            "kLang_PvP.DisabledBody");

                        this.showPopup1Signal.Dispatch(panelInfo);
                    }
                    break;

                case "events":
                    while (this.viewQueue.Count > 0)
                    {
                        this.NavBackButtonTriggered(false);
                    }
                    // An events link needs a group segment, e.g. "events.daily.someEvent" gives
                    // group "daily" and event definition "someEvent"; a bare "events" unwinds the
                    // stack but opens no view, so the main menu stays behind it only if something
                    // else shows it.
                    if (screenPath.Length > 1)
                    {
                        var evtViewParams = new EventsViewParams();
                        evtViewParams.showDaily = true;
                        evtViewParams.deepLinkGroup = screenPath[1];

                        if (screenPath.Length > 2)
                        {
                            evtViewParams.deeplinkEventDefinitionInfo = this.eventDefinitionsService
                                .GetEventDefinition(screenPath[2]);
                        }
                        this.OnShowEventsView(evtViewParams);
                    }
                    
                    break;

                case "store":
                    StoreViewParams storeViewParams = null;

                    if (viewParams != null)
                    {
                        try
                        {
                            // A cast that fails throws and is logged, then the null check below
                            // falls back to a default store; a null viewParams skips the cast and
                            // reaches the same default.
                            storeViewParams = (StoreViewParams)viewParams;
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                        }
                    }

                    if (storeViewParams == null)
                    {
                        storeViewParams = new StoreViewParams(true, null, string.Empty);
                    }

                    this.showStoreSignal.Dispatch(storeViewParams);
                    break;

				// This case is reached only when the whole first segment is "store:shipmentsMain";
				// since Split uses only '.', the colon stays in the key.
				case "store:shipmentsMain":
					ShipmentsViewParams shipmentsViewParams = new ShipmentsViewParams("store:shipmentsMain", null);
					this.showShipmentsViewSignal.Dispatch(shipmentsViewParams);
					break;

                // Unknown screen names are only logged; the current screen and back stack stay
                // unchanged.
                default:
                    Debug.Log("OnNavigateDeepLink: Unimplemented deep link '" +
                        screenName + "'");
                    break;
            }
        }

        public void OnRestartMessageComplete()
        {
            restartClientSignal.Dispatch();
        }

        public void OnClientUpdateMessageComplete()
        {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.legendsreborn");
        }

        /// <summary>
        /// Raises the home button triggered event.
        /// </summary>
        public void HomeButtonTriggered()
        {
            // First invoke the NavBack behavior for the top visible component, giving it
            // the opportunity to do any last minute cleanup or things of that nature. This
            // is crucial to ensuring that the game doesn't get into a bad state.
            if (this.viewQueue.Count > 0)
            {
                // The top view gets its back callback so it can clean up, but its return value is
                // ignored and the main menu is shown in any case.
                GameUIManager.ViewAndParamsPair viewParamPair = this.viewQueue[this.viewQueue.Count - 1];
                var menuComponent = viewParamPair.view as HideableGameComponent;
                menuComponent.OnNavBackButtonTriggered();
            }

            // Showing main menu on home button triggered.
            OnShowMainMenuView(null);
        }

        /// <summary>
        /// Called when the top left back button is pressed in game.
        /// </summary>
        /// <param name="showPrevMenu">If set to <c>true</c> show previous menu.</param>
        public void OnNavBackButtonTriggered(bool showPrevMenu)
        {
            this.NavBackButtonTriggered(showPrevMenu);
        }

        /// <summary>
        /// Called when the top left back button is pressed in game.
        /// </summary>
        /// <param name="showPrevMenu">If set to <c>true</c> show previous menu.</param>
        public bool NavBackButtonTriggered(bool showPrevMenu)
        {
            bool viewStateWasPopped = false;

            if (this.viewQueue.Count > 0)
            {
                // The top of viewQueue is the current screen; it is popped only when that view's
                // OnNavBackButtonTriggered returns true, so a view can refuse to close and keep
                // the back press for itself.
                GameUIManager.ViewAndParamsPair viewParamPair = this.viewQueue[this.viewQueue.Count - 1];
                var menuComponent = viewParamPair.view as HideableGameComponent;

                // If the top component indicates that it's ready to be hidden, continue to hide it, but only if
                // the back button should show the previous menu.
                if (menuComponent.OnNavBackButtonTriggered())
                {
                    viewStateWasPopped = true;
                    this.viewQueue.RemoveAt(this.viewQueue.Count - 1);
                }
            }
            else
            {
                return false; // Viewqueue's empty, don't do anything
            }

            if (showPrevMenu && viewStateWasPopped)
            {
                if (this.viewQueue.Count > 0)
                {
                    // Now, check to see the next component in the queue indicates that it
                    // should be shown again when the back button is triggered.
                    GameUIManager.ViewAndParamsPair viewParamPair = this.viewQueue[this.viewQueue.Count - 1];

                    object nextMenuComponent = viewParamPair.view;

                    // Show the menu.
                    nextMenuComponent.GetType().GetMethod("Show").Invoke(nextMenuComponent, new System.Object[] { viewParamPair.parameters });

                    // This repeats the HUD and chat bar rules of SetHudVisibleState and the show
                    // methods; when a view is added to viewsWithSecondaryHUD or viewsWithChatBar,
                    // going back to it follows the same lists, so both paths stay consistent.
                    if (this.viewsWithSecondaryHUD.Contains(nextMenuComponent as HideableGameComponent))
                    {
                        this.hudView.Hide();
                    }
                    else
                    {
                        bool showWeapons = (nextMenuComponent as MainMenuView) == null;
                        this.hudView.Show(showWeapons);
                    }

                    if (this.viewsWithChatBar.Contains(nextMenuComponent as HideableGameComponent))
                    {
                        this.ChatBarView.Show();
                    }
                    else
                    {
                        this.ChatBarView.Hide();
                    }
                }
                else
                {
                    // The menu popped is the last path within the UI, go back to the main menu.
                    this.OnShowMainMenuView(null);
                }

                // True is returned only when a view was popped and the previous or main screen was
                // shown; with showPrevMenu false the method returns false even after a pop, which
                // the deep link loops depend on because they check the queue count, not this
                // result.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises the nav store button event.
        /// </summary>
        protected void OnNavStoreButton(string deeplink)
        {
            // The store gets a close callback and the given deep link, unlike the deep link route,
            // which passes null and an empty string.
            StoreViewParams signalParams = new StoreViewParams(true, this.OnStoreClosed, deeplink);
            this.showStoreSignal.Dispatch(signalParams);
        }

        /// <summary>
        /// Raises the store closed event.
        /// </summary>
        protected void OnStoreClosed()
        {
        }

        /// <summary>
        /// Hides all except selected.
        /// </summary>
        /// <param name="visibleComponents">Visible component.</param>
        protected void HideAllButSelected(List<ViewAndParamsPair> visibleComponents)
        {
            // Every view in views is hidden, then the chosen ones are shown, so the order matters:
            // showing first would let the hide pass undo it. Views not in views are never hidden
            // here.
            this.views.ForEach(view =>
            {
                view.Hide();
            });

            visibleComponents.ForEach(pair =>
            {
                // Show is called by reflection with one argument, the stored parameters, which may
                // be null, as from OnShowMainMenuView(null).
                pair.view.GetType().GetMethod("Show").Invoke(pair.view, new System.Object[] { pair.parameters });
            });
        }

        /// <summary>
        /// Sets the visibility of the HUD based on whether the given view has the secondary
        /// HUD flag or not.
        /// </summary>
        /// <param name="view">View.</param>
        protected void SetHudVisibleState(HideableGameComponent view)
        {
            // Views with their own secondary HUD hide the shared HUD; others show it, with weapons
            // left out only on the main menu.
            if (this.viewsWithSecondaryHUD.Contains(view))
            {
                this.hudView.Hide();
            }
            else
            {
                bool showWeapons = (view as MainMenuView) == null;
                this.hudView.Show(showWeapons);
            }
        }

        /// <summary>
        /// Pairs a view with the parameters it is shown with.
        /// </summary>
        public class ViewAndParamsPair
        {
            /// <summary>
            /// Typed as object so any view with a one-argument Show can be stored; code that needs
            /// HideableGameComponent casts it.
            /// </summary>
            public object view;
            public IViewParams parameters;

            public ViewAndParamsPair(object v, IViewParams p)
            {
                this.view = v;
                this.parameters = p;
            }

        }
    }
}
