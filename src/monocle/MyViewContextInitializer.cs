/*
 * Registers MyView wiring: mapBindings pairs MyView with MyViewMediator and binds
 * ShowMyViewSignal<bool> as a singleton shared across contexts; the other two hooks do nothing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.command.api;

namespace jalvabex.prirovex.monocle {
	public class MyViewContextInitializer : IContextInitializer {
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
		}
		
		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
			mediationBinder.Bind<MyView>().To<MyViewMediator>();
			injectionBinder.Bind<ShowMyViewSignal<bool>>().ToSingleton().CrossContext();
		}
		
		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
		}
	}
}
