/*
 * Registers the admin tool's own signals, commands and mediator in the shared context during
 * mapBindings; its other two phase steps do nothing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.monocle.tools.admin{
	public class AT_ContextInitializer : IContextInitializer{

		public AT_ContextInitializer () {}

		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder){}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder){
			// Bind the update Data
			commandBinder.Bind  <AT_SetupDataSignal>().To<AT_SetupDataCommand>();
			// Singletons, so the signals injected into the setup and start commands are the same
			// instances that their listeners subscribe to.
			injectionBinder.Bind<AT_SetupDataCompleteSignal>().ToSingleton();
			injectionBinder.Bind<AT_ShowMainViewSignal<bool>>().ToSingleton();
			// The start command runs each time StartSignal is dispatched.
			commandBinder.Bind<StartSignal>().To<AT_StartCommand>();
			mediationBinder.Bind<AT_MainView>().To<AT_MainViewMediator>();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder){}
    }
}
