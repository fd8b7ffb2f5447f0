/*
 * Supplies this tool's own bindings to the context's initializer queue. addCoreComponents
 * registers one singleton for the player model and for each rules, definition and service type.
 * All of them except StorePurchasingService are marked CrossContext. mapBindings turns SetupSignal
 * into a command trigger for ST_SetupCommand and wires the export and time-sync signals to their
 * commands. It also registers three signals as singletons and pairs ST_MainView with its mediator.
 * Launch adds nothing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.monocle.tools
{
	public class ST_ContextInitializer : IContextInitializer
	{
    public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
    {
      // IPlayerModel resolves to DefaultPlayerModel; every other line binds a concrete type to
      // itself.
      injectionBinder.Bind<IPlayerModel>().To<DefaultPlayerModel>().ToSingleton().CrossContext();
			injectionBinder.Bind<StorePurchasingService>().To<StorePurchasingService>().ToSingleton();
			injectionBinder.Bind<PlayerService>().To<PlayerService>().ToSingleton().CrossContext();
			injectionBinder.Bind<GameConfigurationService>().To<GameConfigurationService>().ToSingleton().CrossContext();
			injectionBinder.Bind<PlayerRulesService>().To<PlayerRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<GuildRulesService>().To<GuildRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<CardRulesService>().To<CardRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<CardDefinitionService>().To<CardDefinitionService>().ToSingleton().CrossContext();
			injectionBinder.Bind<EventDefinitionsService>().To<EventDefinitionsService>().ToSingleton().CrossContext();
			injectionBinder.Bind<SharedLootService>().To<SharedLootService>().ToSingleton().CrossContext();
			injectionBinder.Bind<StoreDefinitionService>().To<StoreDefinitionService>().ToSingleton().CrossContext();
			injectionBinder.Bind<QuestRulesService>().To<QuestRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<QuestDefinitionService>().To<QuestDefinitionService>().ToSingleton().CrossContext();
			injectionBinder.Bind<InboxService>().To<InboxService>().ToSingleton().CrossContext();
			injectionBinder.Bind<EquipmentRulesService>().To<EquipmentRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<PvPRulesService>().To<PvPRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<SetRulesService>().To<SetRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<IslandPvPRulesService>().To<IslandPvPRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<GameRulesService>().To<GameRulesService>().ToSingleton().CrossContext();
		}

    public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
    {
			// Any existing injection binding for SetupSignal is removed before the command binding
			// below. After that, the dispatch in ST_Bootstrap runs ST_SetupCommand.
			injectionBinder.Unbind<SetupSignal>();
			commandBinder.Bind<SetupSignal>().To<ST_SetupCommand>();

			commandBinder.Bind<ST_ExportJsonSignal<ST_ExportJsonParams>>().To<ST_ExportJsonCommand>();

			// Generic signals are bound by their closed type. An injection site must ask for
			// exactly ST_ShowMainViewSignal<IViewParams> to receive this singleton.
			injectionBinder.Bind<ST_ShowMainViewSignal<IViewParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<StartSignal>().ToSingleton();
			injectionBinder.Bind<PvpIslandChangedSignal>().ToSingleton();

			commandBinder.Bind<SyncTimeSignal<SyncTimeCommandParameters>>().To<SyncTimeCommand>();

			// Every ST_MainView that registers gets an ST_MainViewMediator, which hooks the start
			// and show signals to it.
			mediationBinder.Bind<ST_MainView>().To<ST_MainViewMediator>();
		}

		/// <summary>
		/// There is nothing to start at launch; the method only fulfils IContextInitializer.
		/// </summary>
		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
