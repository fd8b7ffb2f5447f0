using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The game's own core bindings: the player model and every game service, the game's commands,
	/// and the full game set-up. It replaces the shared SetupGameCommand with
	/// SetupMonocleCoreCommand, so SetupSignal runs the game's login and loading chain, which
	/// dispatches StartSignal when everything is in place.
	/// </summary>
	public class MonocleCoreContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			// CrossContext singletons are shared with every joined context; the purchasing service
			// stays local to this context, as in the tools.
			injectionBinder.Bind<IPlayerModel>().To<DefaultPlayerModel>().ToSingleton().CrossContext();
			injectionBinder.Bind<StorePurchasingService>().To<StorePurchasingService>().ToSingleton();
			injectionBinder.Bind<PlayerService>().To<PlayerService>().ToSingleton().CrossContext();
			injectionBinder.Bind<TagRulesService>().To<TagRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<EventDefinitionsService>().To<EventDefinitionsService>().ToSingleton().CrossContext();
			injectionBinder.Bind<AssetBundleRulesService>().To<AssetBundleRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<FtueRulesService>().To<FtueRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<FtueManagerService>().To<FtueManagerService>().ToSingleton().CrossContext();
			injectionBinder.Bind<DailyRewardsRulesService>().To<DailyRewardsRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<GameRulesService>().To<GameRulesService>().ToSingleton().CrossContext();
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
			injectionBinder.Bind<MonocleAssetsManagementService>().To<MonocleAssetsManagementService>().ToSingleton().CrossContext();
			injectionBinder.Bind<EngagementService>().To<EngagementService>().ToSingleton().CrossContext();
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			// This runs after the core initializer has bound SetupSignal to SetupGameCommand, which
			// dispatches StartSignal at once. Removing the signal's injection binding gives the
			// command binder a new SetupSignal that runs only SetupMonocleCoreCommand, once, as
			// the tools do for their own setup commands.
			injectionBinder.Unbind<SetupSignal>();
			commandBinder.Bind<SetupSignal>().To<SetupMonocleCoreCommand>().Once();

			injectionBinder.Bind<StartSignal>().ToSingleton();
			injectionBinder.Bind<ApplicationIsQuittingSignal>().ToSingleton().CrossContext();

			commandBinder.Bind<RestartClientSignal>().To<RestartClientCommand>();
			commandBinder.Bind<LevelUpPlayerSignal<System.Action>>().To<LevelUpPlayerCommand>();
			commandBinder.Bind<TrainACardSignal<TrainACardParams>>().To<TrainACardCommand>();
			commandBinder.Bind<UnlockOrEvolveSignal<UnlockOrEvolveParams>>().To<UnlockOrEvolveCommand>();
			commandBinder.Bind<CraftAndEquipSignal<CraftAndEquipParams>>().To<CraftAndEquipCommand>();
			commandBinder.Bind<IncreaseEquipmentLevelOnCardSignal<IncreaseEquipmentLevelOnCardParams>>().To<IncreaseEquipmentLevelOnCardCommand>();
			commandBinder.Bind<MarkFtueSequenceStartedSignal<MarkFtueSequenceStartedParams>>().To<MarkFtueSequenceStartedCommand>();
			commandBinder.Bind<MarkFtueSequenceCompleteSignal<MarkFtueSequenceCompleteParams>>().To<MarkFtueSequenceCompleteCommand>();
			commandBinder.Bind<MarkFtueSequenceProgressSignal<MarkFtueSequenceProgressParams>>().To<MarkFtueSequenceProgressCommand>();

			// A received notification is recorded as opened, with every queued push and local
			// notification.
			commandBinder.Bind<NotificationReceivedSignal>().To<RecordPushNotificationCommand>();

			commandBinder.Bind<BindAccountSignal<BindAccountParams>>().To<BindAccountCommand>();
			commandBinder.Bind<RebindAccountSignal<RebindAccountParams>>().To<RebindAccountCommand>();
			commandBinder.Bind<LogIntoFacebookSignal<LogIntoFacebookParams>>().To<LogIntoFacebookCommand>();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
