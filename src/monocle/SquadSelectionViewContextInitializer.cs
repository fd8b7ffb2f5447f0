/*
 * Registers the squad selection screen's wiring with the injection framework; only mapBindings
 * does any work, the other two hooks are empty.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.monocle{
	public class SquadSelectionViewContextInitializer: IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder , ICommandBinder commandBinder)
		{
			
		}
		
		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder , ICommandBinder commandBinder)
		{
			// Attaches this mediator to each SquadSelectionView that gets registered.
			mediationBinder.Bind<SquadSelectionView>().To<SquadSelectionViewMediator>();
			// One shared signal instance, visible across contexts, so other contexts can open this
			// screen.
			injectionBinder.Bind<ShowSquadSelectionViewSignal<SquadSelectionViewParams>>().ToSingleton().CrossContext();

			// Dispatching this signal runs the reset command.
			commandBinder.Bind<ResetGuildBorrowCountSignal<ResetGuildBorrowCountParams>>().To<ResetGuildBorrowCountCommand>();
		}
		
		public void Launch (IInjectionBinder injectionBinder, IMediationBinder mediationBinder , ICommandBinder commandBinder)
		{
			
		}
	}
}
