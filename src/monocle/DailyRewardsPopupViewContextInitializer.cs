/*
 * Registers the daily-rewards popup wiring with the injection framework. The popup view gets its
 * mediator, and the show signal becomes one shared instance visible across contexts. Dispatching
 * the claim signal runs the claim command. The other two setup hooks do nothing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.monocle
{
	public class DailyRewardsPopupViewContextInitializer : IContextInitializer
	{
		public DailyRewardsPopupViewContextInitializer()
		{
		}

		public void addCoreComponents( IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder )
		{

		}

		public void mapBindings (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			//view - mediator mappings
			mediationBinder.Bind<DailyRewardsPopupView>().To<DailyRewardsPopupViewMediator>();

			//singleton bindings
			injectionBinder.Bind<ShowDailyRewardsPopupViewSignal>().ToSingleton().CrossContext();

			// claim daily reward
			commandBinder.Bind<ClaimDailyRewardSignal<ClaimDailyRewardParams> >().To<ClaimDailyRewardCommand>();

		}

		public void Launch( IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder )
		{

		}
	}
}
