/*
 * Registers the error popup's mediator and binds its four show signals as cross-context
 * singletons, so a dispatch from any context reaches the one instance the mediator listens to. The
 * other two setup steps do nothing.
 */
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.sharedcomponents.core
{
	public class ConnectionErrorViewContextInitializer : IContextInitializer
	{

		#region IContextInitializer implementation

		public void addCoreComponents ( IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder )
		{
		}

		public void mapBindings ( IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder )
		{
			mediationBinder.Bind<ConnectionErrorView> ().To<ConnectionErrorViewMediator> ();

			injectionBinder.Bind<ShowConnectionErrorPopupSignal> ().ToSingleton ().CrossContext ();
			injectionBinder.Bind<ShowSessionExpiredPopupSignal> ().ToSingleton ().CrossContext ();
			injectionBinder.Bind<ShowMaintenanceModePopupSignal> ().ToSingleton ().CrossContext ();
			// Typed on System.Action so the dispatcher supplies the callback that the forced
			// upgrade retry button runs.
			injectionBinder.Bind<ShowForceUpgradePopupSignal<System.Action>> ().ToSingleton ().CrossContext ();
		}

		public void Launch ( IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder )
		{
		}

		#endregion
	}
}
