/*
 * Supplies the campaign tool's bindings to CampaignToolContext. addCoreComponents registers game
 * services as singletons, mostly cross-context so other contexts share the same instances.
 * mapBindings wires tool signals to commands and tool views to mediators. Launch does nothing.
 */
using strange.extensions.context.impl;
using strange.extensions.injector;
using strange.extensions.injector.api;
using strange.extensions.command.api;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools
{
	public class CampaignToolContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			// The player model is exposed through its interface. Consumers inject IPlayerModel and
			// receive one shared DefaultPlayerModel.
			injectionBinder.Bind<IPlayerModel>().To<DefaultPlayerModel>().ToSingleton().CrossContext();
			// This is the only binding here without CrossContext, so the instance is shared only
			// within this context.
			injectionBinder.Bind<StorePurchasingService>().To<StorePurchasingService>().ToSingleton();
			injectionBinder.Bind<PlayerService>().To<PlayerService>().ToSingleton().CrossContext();
			injectionBinder.Bind<TagRulesService>().To<TagRulesService>().ToSingleton().CrossContext();
			injectionBinder.Bind<EventDefinitionsService>().To<EventDefinitionsService>().ToSingleton().CrossContext();
			// The global:: prefix binds the sharedcomponents type, whatever other same-named type
			// might be visible from this namespace.
			injectionBinder.Bind<global::jalvabex.prirovex.sharedcomponents.AssetBundleRulesService>().To<global::jalvabex.prirovex.sharedcomponents.AssetBundleRulesService>().ToSingleton().CrossContext();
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
		}

        public void mapBindings(IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			// Drops the injection binding for SetupSignal, so the command binding on the next line
			// registers the signal afresh and dispatching it runs CT_SetupCommand.
			injectionBinder.Unbind<SetupSignal>();
			commandBinder.Bind<SetupSignal>().To<CT_SetupCommand>();
			// Dispatching this signal with a CT_ExportCampaignJsonParams runs a fresh
			// CT_ExportCampaignJsonCommand, which has that payload injected.
			commandBinder.Bind<CT_ExportCampaignJsonSignal<CT_ExportCampaignJsonParams>>().To<CT_ExportCampaignJsonCommand>();
			// These signals have no command. Mediators add listeners to them, for example to
			// StartSignal, which CT_SetupCommand dispatches once loading is done.
			injectionBinder.Bind<CT_ShowTopMenuViewSignal<IViewParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<StartSignal>().ToSingleton();
			injectionBinder.Bind<PvpIslandChangedSignal>().ToSingleton();
			commandBinder.Bind<RestartClientSignal>().To<RestartClientCommand>();
			commandBinder.Bind<MarkFtueSequenceStartedSignal<MarkFtueSequenceStartedParams>>().To<MarkFtueSequenceStartedCommand>();
			commandBinder.Bind<MarkFtueSequenceCompleteSignal<MarkFtueSequenceCompleteParams>>().To<MarkFtueSequenceCompleteCommand>();
			commandBinder.Bind<MarkFtueSequenceProgressSignal<MarkFtueSequenceProgressParams>>().To<MarkFtueSequenceProgressCommand>();
			commandBinder.Bind<SyncTimeSignal<SyncTimeCommandParameters>>().To<SyncTimeCommand>();
		    // A mediator is created when its view registers with the context.
		    mediationBinder.Bind<CT_EditCampaignView>().To<CT_EditCampaignViewMediator>();
		    mediationBinder.Bind<CT_WalkCampaignView>().To<CT_WalkCampaignViewMediator>();
		    mediationBinder.Bind<CT_TopMenuView>().To<CT_TopMenuViewMediator>();
		}

		/// <summary>
		/// No launch work is needed; all of this initializer's setup happens in the two earlier
		/// phases.
		/// </summary>
		public void Launch(IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
		}
	}
}
