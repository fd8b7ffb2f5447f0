/*
 * Registers the battle stage wiring: BattleStageView gets BattleStageViewMediator as its mediator,
 * and the signal carrying BattleStageViewParams is bound as one shared instance across contexts;
 * addCoreComponents and Launch do nothing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.monocle
{
	public class BattleStageViewContextInitializer : IContextInitializer
	{
	    public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
	    {
	    }

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
	    {
			mediationBinder.Bind<BattleStageView>().To< BattleStageViewMediator >();

			// Any context that injects this signal receives this same instance.
			injectionBinder.Bind< ShowBattleStageViewSignal< BattleStageViewParams > >().ToSingleton().CrossContext();
        }

	    public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
	    {
	    }
	}
}
