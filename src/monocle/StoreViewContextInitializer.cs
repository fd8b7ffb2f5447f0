/*
 * Registers the store screens with the injection framework. It pairs the store and shipments views
 * with their mediators. It makes the two "show" signals singletons shared across contexts, so
 * other contexts can open these screens. It also binds six command signals for listing shipments,
 * buying items and refreshing the timer to their commands. The core-component and launch hooks are
 * empty.
 */
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.monocle
{
    public class StoreViewContextInitializer : IContextInitializer
    {
        public StoreViewContextInitializer()
        {
        }

        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            // Each binding attaches the named mediator to instances of that view, which is how
            // ShipmentsViewMediator receives its injected ShipmentsView.
            mediationBinder.Bind<StoreView>().To<StoreViewMediator>();
            mediationBinder.Bind<ShipmentsView>().To<ShipmentsViewMediator>();

            //multi context signals
            injectionBinder.Bind<ShowShipmentsViewSignal<ShipmentsViewParams>>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShowStorePanel<StoreViewParams>>().ToSingleton().CrossContext();

            // Dispatching any of these signals runs the bound command; ShipmentsView dispatches
            // the purchase, refresh and get-shipments signals.
            commandBinder.Bind<GetAllShipmentsSignal<GetAllShipmentsParams>>().To<GetAllShipmentsCommand>();
            commandBinder.Bind<RefreshShipmentsTimerCommandSignal<RefreshShipmentsTimerCommandParams>>().To<RefreshShipmentsTimerCommand>();
            commandBinder.Bind<PurchaseItemWithGameCurrencySignal<PurchaseItemWithGameCurrencyParams>>().To<PurchaseItemWithGameCurrencyCommand>();
            commandBinder.Bind<PurchaseItemWithCashSignal<PurchaseItemWithCashParams>>().To<PurchaseItemWithCashCommand>();
            commandBinder.Bind<PurchaseShipmentItemSignal<PurchaseShipmentItemParams>>().To<PurchaseShipmentItemCommand>();
            commandBinder.Bind<GetShipmentsSignal<GetShipmentsCommandParams>>().To<GetShipmentsCommand>();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }
    }
    
    
}
