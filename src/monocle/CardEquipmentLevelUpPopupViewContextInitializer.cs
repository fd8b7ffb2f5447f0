namespace jalvabex.prirovex.monocle
{
	using UnityEngine;
	using UnityEngine.UI;
	using strange.extensions.command.api;
	using strange.extensions.command.impl;
	using strange.extensions.context.impl;
	using strange.extensions.context.api;
	using strange.extensions.injector.api;
	using strange.extensions.injector.impl;
	using strange.extensions.mediation.api;
	using strange.extensions.mediation.impl;
	using strange.extensions.signal.impl;
	using strange.framework.api;
	using jalvabex.prirovex.sharedcomponents.core;
	using TMPro;
	using jalvabex.prirovex.sharedcomponents.audiomanager;

	/// <summary>
	/// Sets up the context for the equipment level-up popup.
	/// </summary>
	public class CardEquipmentLevelUpPopupViewContextInitializer : IContextInitializer
	{
		/**
		 *  Add core components to the context that are then injected.
		 */
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		/**
		 *  Map bindings to the injector, mediator, and command bindings
		 */
		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			//Mediators
			mediationBinder.Bind<CardEquipmentLevelUpPopupView>().To<CardEquipmentLevelUpPopupViewMediator>();

			//Signals
			injectionBinder.Bind<ShowCardEquipmentLevelUpPopupViewSignal<CardInfo>>().ToSingleton().CrossContext();
		}

		/**
         *  Kick off any launch actions after the context is set up
         */
		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}

	/// <summary>
	/// Carries the card to show; bound below as a cross-context singleton, so any context
	/// dispatching it reaches the same popup instance.
	/// </summary>
	public class ShowCardEquipmentLevelUpPopupViewSignal<T> : Signal<T>
	{

	}
}
