/*
 * Registers the background view's wiring with StrangeIoC: BackgroundView is mediated by
 * BackgroundViewMediator, and the show signal is bound once for all contexts.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.monocle
{
	public class BackgroundViewContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			mediationBinder.Bind<BackgroundView>().To<BackgroundViewMediator>();

			// Singleton plus CrossContext means senders in other contexts inject the same signal
			// instance that the mediator subscribes to.
			injectionBinder.Bind<ShowBackgroundViewSignal<int>>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
