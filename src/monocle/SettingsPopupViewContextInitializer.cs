/*
 * Only mapBindings does work; addCoreComponents and Launch are empty. The settings popup gets its
 * mediator when it registers, and its argument-free show signal is one instance in every context,
 * so any context can open the popup by dispatching it.
 */
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Binds the settings popup to its mediator and shares its show signal across contexts.
	/// </summary>
	public class SettingsPopupViewContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			mediationBinder.Bind<SettingsPopupView>().To<SettingsPopupViewMediator>();

			injectionBinder.Bind<ShowSettingsPopupViewSignal>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
