/*
 * Registers the PvP view's wiring with the Strange IoC binders. PvPView gets PvPViewMediator, the
 * show signal is bound as a cross-context singleton and the island-changed signal as a singleton,
 * and five signals are each bound to the command that runs when they fire. addCoreComponents and
 * Launch do nothing.
 */
using UnityEngine;
using strange.extensions.mediation.api;
using strange.extensions.injector.api;
using strange.extensions.command.api;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class PvPViewContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			// View Mappings
			mediationBinder.Bind<PvPView>().To<PvPViewMediator>();

			// Inject View Signals
			injectionBinder.Bind<ShowPvPViewSignal<PvPViewParams>>().ToSingleton().CrossContext();
			// Without CrossContext, this singleton can be injected only within this context.
			injectionBinder.Bind<PvpIslandChangedSignal>().ToSingleton();

			// Command Mappings
			commandBinder.Bind<CollectIslandRewardsSignal<CollectIslandRewardsParams>>().To<CollectIslandRewardsCommand>();
			commandBinder.Bind<ResetPvPAttemptsSignal<ResetPvPAttemptsParams>>().To<ResetPvPAttemptsCommand>();
			commandBinder.Bind<HurryPvPTicketSignal<HurryPvPTicketParams>>().To<HurryPvPTicketCommand>();
			commandBinder.Bind<EndPvPBattleSignal<EndPvPBattleParams>>().To<EndPvPBattleCommand>();
			commandBinder.Bind<StartPvPBattleSignal<StartPvPBattleParams>>().To<StartPvPBattleCommand>();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
