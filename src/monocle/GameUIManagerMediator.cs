/*
 * Wires the game UI manager view to the application's signals: on registration each injected
 * signal gets one view method as a listener, and on removal those listeners are detached.
 * Lifecycle signals (setup, start), the many show-view signals with their parameter objects,
 * navigation signals (back, home, deep link) and error and upgrade-required signals all turn into
 * direct calls on the view. The mediator keeps no state beyond its injected references. Any signal
 * added in OnRegister needs a matching removal in OnRemove that uses the same view method.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using strange.extensions.injector.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// A StrangeIoC EventMediator: the framework injects the properties below, calls OnRegister
    /// once the view is attached and calls OnRemove when the view is removed.
    /// </summary>
    public class GameUIManagerMediator : EventMediator {
        /// <summary>
        /// The mediated view. Every listener added or removed in this class is a method on this one
        /// instance, so RemoveListener can find the same delegate again.
        /// </summary>
        [Inject]
        public  GameUIManager           view { get; set; }

        /// <summary>
        /// Lifecycle signals come first; setup and start carry no payload and go to the view's
        /// setup and start handlers.
        /// </summary>
        [Inject]
        public  SetupSignal             setupSignal { get; set; }

        [Inject]
        public  StartSignal             readySignal { get; set; }

        /// <summary>
        /// Each show-view signal below is generic on its parameter object, and Dispatch passes that
        /// object unchanged to the matching view method. That view method's parameter type has to
        /// equal the signal's type argument.
        /// </summary>
        [Inject]
        public  ShowCardInfoViewSignal<CardInfoViewParams>   showCardInfoViewSignal { get; set; }

        [Inject]
        public  ShowCampaignMissionSelectViewSignal<CampaignMissionSelectViewParams>    showCampaignMissionSelectViewSignal { get; set; }

        [Inject]
        public  ShowRewardRoomViewSignal<RewardRoomViewParams>   showRewardRoomViewSignal { get; set; }

        [Inject]
        public  ShowChatViewSignal<ChatViewParams>      showChatViewSignal { get; set; }
        [Inject]
        public  ShowEventsViewSignal<EventsViewParams>      showEventsViewSignal { get; set; }

        [Inject]
        public  ShowStorePanel<StoreViewParams>      showStoreViewSignal { get; set; }

        [Inject]
        public  ShowShipmentsViewSignal<ShipmentsViewParams>      showShipmentsViewSignal { get; set; }

        [Inject]
        public  ShowTrainingViewSignal<TrainingViewParams>       showTrainingViewSignal{ get; set; }

        [Inject]
        public  ShowSquadSelectionViewSignal<SquadSelectionViewParams>      showSquadSelectionViewSignal { get; set; }

        [Inject]
        public  ShowInventoryItemFindViewSignal<ShowInventoryItemFindViewParams>      showInventoryItemFindViewSignal { get; set; }

        [Inject]
        public  ShowCampaignViewSignal<CampaignViewParams>          showCampaignViewSignal { get; set; }

        [Inject]
        public  ShowEquipmentDetailsViewSignal<EquipmentDetailsViewParams>          showEquipmentDetailsViewSignal { get; set; }

        /// <summary>
        /// Signals typed with NoParams still hand a NoParams argument to their handlers, so the
        /// view methods must accept it even if they ignore it.
        /// </summary>
        [Inject]
        public  ShowDebugCommandsViewSignal<NoParams>          showDebugCommandsViewSignal { get; set; }

        [Inject]
        public  ShowGuildViewSignal<NoParams>          showGuildViewSignal { get; set; }

        [Inject]
        public  ShowCollectionViewSignal<NoParams>           showCollectionViewSignal { get; set; }

        [Inject]
        public  ShowCardDetailsViewSignal<CardDetailsViewParams> showCardDetailsViewSignal { get; set; }

        [Inject]
        public  ShowPvPViewSignal<PvPViewParams> showPvPViewSignal { get; set; }

        [Inject]
        public  ShowBattleStageViewSignal<BattleStageViewParams> showBattleStageViewSignal { get; set; }

        [Inject]
        public  ShowInboxViewSignal<NoParams> showInboxViewSignal { get; set; }

        [Inject]
        public  ShowQuestsViewSignal<NoParams> showQuestsViewSignal { get; set; }

        [Inject]
        public  ShowMainMenuViewSignal<NoParams> showMainMenuViewSignal { get; set; }

        /// <summary>
        /// The bool payload is passed through to the view's back-navigation handler; whoever
        /// dispatches the signal decides what it means.
        /// </summary>
        [Inject]
        public  NavBackButtonTriggered<bool>        navBackButtonTriggered { get; set; }

        [Inject]
        public  HomeButtonTriggeredSignal           homeButtonTriggered { get; set; }

        /// <summary>
        /// The two upgrade-required signals take no payload.
        /// </summary>
        [Inject]
        public  ConfUpgradeRequiredSignal           confUpgradeRequiredSignal{ get; set; }

        [Inject]
        public  ClientUpgradeRequiredSignal         clientUpgradeRequiredSignal{ get; set; }

        /// <summary>
        /// A string payload that, by the wiring below, goes to the view's restart-required handler
        /// rather than a general error handler.
        /// </summary>
        [Inject]
        public ClientErrorSignal<string>               clientErrorSignal { get; set; }

        /// <summary>
        /// Deep links carry a target string and a view-params object, and both are forwarded
        /// together.
        /// </summary>
        [Inject]
        public NavigateDeepLinkSignal<string,IViewParams>      navigateDeepLinkSignal { get; set; }

        [Inject]
        public ShowChatBarViewSignal<ChatBarViewParams>        showChatBarViewSignal { get; set; }

        /// <summary>
        /// This is the same signal type that commands such as ApproveJoinRequestCommand dispatch on
        /// server failures, so their HTTP error string and ErrorResponse reach the view here. The
        /// namespace is written out in full.
        /// </summary>
        [Inject]
        public ServerCommandFailedSignal<string, prirovex.monocle.server.Requests.ErrorResponse>       serverCommandFailedSignal {get;set;}

        //MAPPING
        public override void OnRegister () {
            // add the listener to the mediator (see strangeframework docs for more information)
            this.setupSignal.AddListener (this.view.OnSetupDetected);
            // Signal listeners are typed delegates, so each view method below must take exactly
            // the signal's type arguments or the line won't compile.
            this.readySignal.AddListener (this.view.OnStartDetected);
            this.showCardInfoViewSignal.AddListener (this.view.OnShowCardInfoView);
            this.showCampaignMissionSelectViewSignal.AddListener(this.view.OnShowCampaignMissionSelectView);
            this.showRewardRoomViewSignal.AddListener(this.view.OnShowRewardRoomView);
            this.showChatViewSignal.AddListener(this.view.OnShowChatView);
            this.showEventsViewSignal.AddListener(this.view.OnShowEventsView);
            this.showStoreViewSignal.AddListener(this.view.OnShowStoreView);
            this.showShipmentsViewSignal.AddListener(this.view.OnShowShipmentsView);
            this.showTrainingViewSignal.AddListener(this.view.OnShowTrainingView);
            this.showSquadSelectionViewSignal.AddListener(this.view.OnShowSquadSelectionView);
            this.showInventoryItemFindViewSignal.AddListener(this.view.OnShowInventoryItemFindView);
            this.showCampaignViewSignal.AddListener(this.view.OnShowCampaignView);
            this.showEquipmentDetailsViewSignal.AddListener(this.view.OnShowEquipmentDetailsView);
            this.showDebugCommandsViewSignal.AddListener(this.view.OnShowDebugCommandsView);
            this.showGuildViewSignal.AddListener(this.view.OnShowGuildView);
            this.showChatBarViewSignal.AddListener(this.view.OnShowChatBarView);
            this.showCollectionViewSignal.AddListener(this.view.OnShowCollectionView);
            this.showCardDetailsViewSignal.AddListener(this.view.OnShowCardDetailsView);
            this.showPvPViewSignal.AddListener(this.view.OnShowPvPView);
            this.showBattleStageViewSignal.AddListener(this.view.OnShowBattleStageView);
            this.showInboxViewSignal.AddListener(this.view.OnShowInboxView);
            this.showQuestsViewSignal.AddListener(this.view.OnShowQuestsView);
            this.showMainMenuViewSignal.AddListener(this.view.OnShowMainMenuView);
            this.navBackButtonTriggered.AddListener(this.view.OnNavBackButtonTriggered);
            // The home handler on the view has no On prefix but is wired like the rest.
            this.homeButtonTriggered.AddListener(this.view.HomeButtonTriggered);
            this.clientErrorSignal.AddListener(this.view.OnClientRestartRequired);
            this.serverCommandFailedSignal.AddListener(this.view.OnServerCommandFailed);
            // The view method is spelled OnConfUpgradeRquired; renaming it means changing this
            // line and its RemoveListener counterpart together.
            this.confUpgradeRequiredSignal.AddListener( this.view.OnConfUpgradeRquired );
            this.clientUpgradeRequiredSignal.AddListener( this.view.OnClientUpgradeRequired );
            this.navigateDeepLinkSignal.AddListener( this.view.OnNavigateDeepLink );
        }

        /// <summary>
        /// Takes off every listener added in OnRegister. If a signal outlives the view and keeps a
        /// listener, it would still call into that view on its next dispatch.
        /// </summary>
        public override void OnRemove () {
            // remote the listener
            this.setupSignal.RemoveListener (this.view.OnSetupDetected);
            this.readySignal.RemoveListener (this.view.OnStartDetected);
            this.showCardInfoViewSignal.RemoveListener (this.view.OnShowCardInfoView);
            this.showCampaignMissionSelectViewSignal.RemoveListener(this.view.OnShowCampaignMissionSelectView);
            this.showRewardRoomViewSignal.RemoveListener (this.view.OnShowRewardRoomView);
            this.showChatViewSignal.RemoveListener (this.view.OnShowChatView);
            this.showEventsViewSignal.RemoveListener(this.view.OnShowEventsView);
            this.showRewardRoomViewSignal.RemoveListener (this.view.OnShowRewardRoomView);
            this.showChatViewSignal.RemoveListener (this.view.OnShowChatView);
            this.showEventsViewSignal.RemoveListener(this.view.OnShowEventsView);
            this.showStoreViewSignal.RemoveListener(this.view.OnShowStoreView);
            this.showShipmentsViewSignal.RemoveListener(this.view.OnShowShipmentsView);
            this.showTrainingViewSignal.RemoveListener(this.view.OnShowTrainingView);
            this.showSquadSelectionViewSignal.RemoveListener(this.view.OnShowSquadSelectionView);
            this.showInventoryItemFindViewSignal.RemoveListener(this.view.OnShowInventoryItemFindView);
            this.showCampaignViewSignal.RemoveListener(this.view.OnShowCampaignView);
            this.showEquipmentDetailsViewSignal.RemoveListener(this.view.OnShowEquipmentDetailsView);
            this.showDebugCommandsViewSignal.RemoveListener(this.view.OnShowDebugCommandsView);
            this.showGuildViewSignal.RemoveListener(this.view.OnShowGuildView);
            this.showChatBarViewSignal.RemoveListener(this.view.OnShowChatBarView);
            this.showCollectionViewSignal.RemoveListener(this.view.OnShowCollectionView);
            this.showCardDetailsViewSignal.RemoveListener(this.view.OnShowCardDetailsView);
            this.showPvPViewSignal.RemoveListener(this.view.OnShowPvPView);
            this.showBattleStageViewSignal.RemoveListener(this.view.OnShowBattleStageView);
            this.showInboxViewSignal.RemoveListener(this.view.OnShowInboxView);
            this.showQuestsViewSignal.RemoveListener(this.view.OnShowQuestsView);
            this.showMainMenuViewSignal.RemoveListener(this.view.OnShowMainMenuView);
            // Removal order differs from OnRegister, which is fine because each removal only
            // affects its own signal and handler.
            this.navBackButtonTriggered.RemoveListener(this.view.OnNavBackButtonTriggered);
            this.clientErrorSignal.RemoveListener(this.view.OnClientRestartRequired);
            this.serverCommandFailedSignal.RemoveListener(this.view.OnServerCommandFailed);
            this.homeButtonTriggered.RemoveListener(this.view.HomeButtonTriggered);
            this.confUpgradeRequiredSignal.RemoveListener( this.view.OnConfUpgradeRquired );
            this.clientUpgradeRequiredSignal.RemoveListener( this.view.OnClientUpgradeRequired );
            this.navigateDeepLinkSignal.RemoveListener( this.view.OnNavigateDeepLink );
        }
    }
}
