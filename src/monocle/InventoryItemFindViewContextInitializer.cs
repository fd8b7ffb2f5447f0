/*
 * Registers the inventory item find view with the Strange binders. mapBindings attaches
 * InventoryItemFindViewMediator to each InventoryItemFindView. It also binds the find view's show
 * signal for ShowInventoryItemFindViewParams. The constructor, addCoreComponents and Launch are
 * empty.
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
	public class ShowInventoryItemFindViewSignal<P> : Signal<P> { }

	// This creates the view and mediation mappings that are used by the application.
	public class InventoryItemFindViewContextInitializer : IContextInitializer
	{
		public InventoryItemFindViewContextInitializer()
        {
		}

		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, 
		ICommandBinder commandBinder)
		{}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
			mediationBinder.Bind<InventoryItemFindView>().To<InventoryItemFindViewMediator>();
			// As a cross-context singleton, one signal instance is shared by every context that
			// injects it.
			injectionBinder.Bind<ShowInventoryItemFindViewSignal<ShowInventoryItemFindViewParams>>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
		}
    }
}
