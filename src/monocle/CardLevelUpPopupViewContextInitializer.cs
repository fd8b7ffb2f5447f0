/*
 * Registers the level-up popup. mapBindings pairs CardLevelUpPopupView with its mediator. It also
 * binds a single shared four-argument show signal that any context can inject and dispatch to open
 * the popup. The other two initializer hooks are empty.
 */
using jalvabex.prirovex.sharedcomponents.core;
using System;

namespace jalvabex.prirovex.monocle {
	public class CardLevelUpPopupViewContextInitializer : jalvabex.prirovex.sharedcomponents.core.IContextInitializer
	{
		public CardLevelUpPopupViewContextInitializer()
		{
		}

		public void addCoreComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder) 
		{

		}

		public void mapBindings(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			mediationBinder.Bind<CardLevelUpPopupView>().To<CardLevelUpPopupViewMediator>();
			// The type arguments (bool, int, CardInfo, Action) must stay in the same order as the
			// parameters of CardLevelUpPopupView.Show, because the mediator adds Show itself as
			// this signal's listener.
			injectionBinder.Bind<ShowCardLevelUpPopupViewSignal<bool, int, CardInfo, Action>>().ToSingleton().CrossContext();
		}

		public void Launch(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
		}
	}

	/// <summary>
	/// A distinct subclass, so this four-argument signal gets its own injection key.
	/// </summary>
	public class ShowCardLevelUpPopupViewSignal<T, U, V, W> : strange.extensions.signal.impl.Signal<T, U, V, W>
	{
		public ShowCardLevelUpPopupViewSignal()
		{
		}
	}
}
