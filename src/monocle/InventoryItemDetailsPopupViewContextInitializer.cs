/*
 * Registers the inventory item details popup with the Strange binders. mapBindings pairs
 * InventoryItemDetailsPopupView with its mediator, so the mediator is attached whenever such a
 * view registers. It also binds the popup's show signal. The constructor, addCoreComponents and
 * Launch do nothing.
 */
using UnityEngine;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.signal.impl;
using strange.extensions.context.api;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class ShowInventoryItemDetailsPopupViewSignal<T> : Signal<T> { }

	// This creates the view and mediation mappings that are used by the application.
	public class InventoryItemDetailsPopupViewContextInitializer : IContextInitializer
	{
		public InventoryItemDetailsPopupViewContextInitializer()
        {
		}

		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, 
		ICommandBinder commandBinder)
		{}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
			mediationBinder.Bind<InventoryItemDetailsPopupView>().To<InventoryItemDetailsPopupViewMediator>();
			// ToSingleton with CrossContext gives every context that injects this signal the same
			// instance, so a dispatch from any context reaches the mediator's listener.
			injectionBinder.Bind<ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams>>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
		}
    }
}
