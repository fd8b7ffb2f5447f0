/*
 * Sets up the StrangeIoC dependency-injection context for the island editor tool. IE_Context holds
 * a fixed queue of context initializers. In each of the context's setup phases it hands every
 * initializer the same injection, mediation and command binders, in queue order.
 * IE_ContextInitializer is the editor's own entry in that queue: it registers the rule and data
 * services as singletons, redirects the setup signal to the editor's setup command, binds export
 * and FTUE signals to commands, and pairs the editor main view with its mediator.
 */
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
    public class IE_Context : MVCSContext
    {
        protected CoreGameContextInitializer coreInitializer = new CoreGameContextInitializer();
        /// <summary>
        /// Declared early but enqueued last in Init.
        /// </summary>
        protected FtuePopupViewContextInitializer FtuePopupViewInitializer = new FtuePopupViewContextInitializer();
         protected IE_ContextInitializer campaignEditorInitializer = new IE_ContextInitializer();
        protected CampaignViewContextInitializer MissionsViewInitializer = new CampaignViewContextInitializer();
        protected LogMessageViewContextInitializer LogMessageViewInitializer = new LogMessageViewContextInitializer();
        protected PopupManagerViewContextInitializer popupManagerViewInitializer = new PopupManagerViewContextInitializer();
        protected ConnectionErrorViewContextInitializer ConnectionErrorViewInitializer = new ConnectionErrorViewContextInitializer();
        protected StubServersContextInitializer serversContextInitializer = new StubServersContextInitializer();
        protected NativePlatformAuthContextInitializer nativePlatformAuthContextInitializer = new NativePlatformAuthContextInitializer();
        protected NotificationsContextInitializer notificationsContextInitializer = new NotificationsContextInitializer();
        protected LocalConfigContextInitializer localConfigContextInitializer = new LocalConfigContextInitializer();
        protected ChatViewContextInitializer chatViewContextInitializer = new ChatViewContextInitializer();
        protected GuildViewContextInitializer guildViewContextInitializer = new GuildViewContextInitializer();

        /// <summary>
        /// Queue order matters: an initializer's bindings are applied after those of every
        /// initializer ahead of it, so later entries can replace earlier ones.
        /// </summary>
        protected Queue<IContextInitializer> initializers = new Queue<IContextInitializer>();

        public IE_Context(MonoBehaviour contextView)
            : base(contextView)
        {
        }

        /// <summary>
        /// The core initializer goes first and this editor's initializer second, so the editor's
        /// mapBindings runs after the core one and can unbind what it bound. Calling this twice
        /// would enqueue every initializer again.
        /// </summary>
        protected void Init()
        {
            initializers.Enqueue(coreInitializer);
            initializers.Enqueue(campaignEditorInitializer);
            initializers.Enqueue(MissionsViewInitializer);
            initializers.Enqueue(LogMessageViewInitializer);
            initializers.Enqueue(popupManagerViewInitializer);
            initializers.Enqueue(ConnectionErrorViewInitializer);
            initializers.Enqueue(serversContextInitializer);
            initializers.Enqueue(nativePlatformAuthContextInitializer);
            initializers.Enqueue(notificationsContextInitializer);
            initializers.Enqueue(localConfigContextInitializer);
            initializers.Enqueue(guildViewContextInitializer);
            initializers.Enqueue(chatViewContextInitializer);
            initializers.Enqueue(FtuePopupViewInitializer);
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();

            // The empty check keeps a repeated addCoreComponents from queuing initializers twice;
            // mapBindings and Launch never fill the queue, so they rely on this method having run
            // first.
            if (initializers.Count == 0)
            {
                Init();
            }

            // foreach reads the queue without dequeuing, so the same initializers stay available
            // for mapBindings and Launch.
            foreach (IContextInitializer initializer in initializers)
            {
                initializer.addCoreComponents(injectionBinder, mediationBinder, commandBinder);
            }
        }


        protected override void mapBindings()
        {
            // Base bindings are mapped before the initializers', so an initializer may unbind or
            // rebind anything the base context set up.
            base.mapBindings();
            
            foreach (IContextInitializer initializer in initializers)
            {
                initializer.mapBindings(injectionBinder, mediationBinder, commandBinder);
            }
        }

        public override void Launch()
        {
            // base.Launch runs first, then each initializer's Launch in queue order.
            base.Launch();

            foreach (IContextInitializer initializer in initializers)
            {
                initializer.Launch(injectionBinder, mediationBinder, commandBinder);
            }
        }
    }


    public class IE_ContextInitializer : IContextInitializer
    {
        public IE_ContextInitializer()
        {
        }

        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            // Each Bind<T>().To<T>().ToSingleton() makes the injector hand out one shared instance
            // of T, and CrossContext makes that binding visible to other contexts too. The player
            // model is bound by its interface, so injection points asking for IPlayerModel get
            // DefaultPlayerModel.
            injectionBinder.Bind<IPlayerModel>().To<DefaultPlayerModel>().ToSingleton().CrossContext();

            // Bound without CrossContext, so only this context sees this singleton.
            injectionBinder.Bind<StorePurchasingService>().To<StorePurchasingService>().ToSingleton();

            injectionBinder.Bind<PlayerService>().To<PlayerService>().ToSingleton().CrossContext();
            injectionBinder.Bind<TagRulesService>().To<TagRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<MonocleAssetsManagementService>().To<MonocleAssetsManagementService>().ToSingleton().CrossContext();
            injectionBinder.Bind<FtueManagerService>().To<FtueManagerService>().ToSingleton().CrossContext();
            injectionBinder.Bind<DailyRewardsRulesService>().To<DailyRewardsRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<GameRulesService>().To<GameRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<FtueRulesService>().To<FtueRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<AssetBundleRulesService>().To<AssetBundleRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventDefinitionsService>().To<EventDefinitionsService>().ToSingleton().CrossContext();
            injectionBinder.Bind<GameConfigurationService>().To<GameConfigurationService>().ToSingleton().CrossContext();
            injectionBinder.Bind<PlayerRulesService>().To<PlayerRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<GuildRulesService>().To<GuildRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<CardRulesService>().To<CardRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<CardDefinitionService>().To<CardDefinitionService>().ToSingleton().CrossContext();
            injectionBinder.Bind<SharedLootService>().To<SharedLootService>().ToSingleton().CrossContext();
            injectionBinder.Bind<StoreDefinitionService>().To<StoreDefinitionService>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuestRulesService>().To<QuestRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuestDefinitionService>().To<QuestDefinitionService>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxService>().To<InboxService>().ToSingleton().CrossContext();
            injectionBinder.Bind<EquipmentRulesService>().To<EquipmentRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<PvPRulesService>().To<PvPRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<SetRulesService>().To<SetRulesService>().ToSingleton().CrossContext();
            injectionBinder.Bind<IslandPvPRulesService>().To<IslandPvPRulesService>().ToSingleton().CrossContext();           
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {           
            injectionBinder.Unbind<SetupSignal>();  // override core context setup
            // The unbind must come before this binding, so that SetupSignal is bound afresh for
            // IE_SetupCommand.
            commandBinder.Bind<SetupSignal>().To<IE_SetupCommand>();

            // Signals bound in the command binder run the named command each time they are
            // dispatched.
            commandBinder.Bind<IE_ExportIslandJsonSignal<IE_ExportIslandJsonParams>>().To<IE_ExportIslandJsonCommand>();

            // Bound as singletons so every injection point shares one signal instance; the
            // show-main-view signal is also shared across contexts, while StartSignal and
            // PvpIslandChangedSignal stay local.
            injectionBinder.Bind<IE_ShowMainViewSignal<IViewParams>>().ToSingleton().CrossContext();

            injectionBinder.Bind<StartSignal>().ToSingleton();
            injectionBinder.Bind<PvpIslandChangedSignal>().ToSingleton();
            commandBinder.Bind<RestartClientSignal>().To<RestartClientCommand>();
            
            commandBinder.Bind<MarkFtueSequenceStartedSignal<MarkFtueSequenceStartedParams>>().To<MarkFtueSequenceStartedCommand>();
            commandBinder.Bind<MarkFtueSequenceCompleteSignal<MarkFtueSequenceCompleteParams>>().To<MarkFtueSequenceCompleteCommand>();
            commandBinder.Bind<MarkFtueSequenceProgressSignal<MarkFtueSequenceProgressParams>>().To<MarkFtueSequenceProgressCommand>();
            commandBinder.Bind<SyncTimeSignal<SyncTimeCommandParameters>>().To<SyncTimeCommand>();

            // Whenever an IE_MainView appears, the mediation binder attaches an
            // IE_MainViewMediator to it.
            mediationBinder.Bind<IE_MainView>().To<IE_MainViewMediator>();
        }

        /// <summary>
        /// Empty: launching adds nothing for this initializer.
        /// </summary>
        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {

        }
    }
}
