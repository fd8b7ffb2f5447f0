/*
 * Registers the campaign 3D view with the StrangeIoC binders. The view is paired with its
 * mediator, and both campaign view signals are bound as single instances. The core-component and
 * launch steps are left empty.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.monocle
{
    public class Campaign3DViewContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {

        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<Campaign3DView>().To<Campaign3DViewMediator>();
            // CrossContext exposes the same signal instance to other contexts, so a dispatch from
            // any of them reaches this context's listeners.
            injectionBinder.Bind<ShowCampaign3DViewSignal<Campaign3DViewParams>>().ToSingleton().CrossContext();
            injectionBinder.Bind<SetCampaign3DViewSideSignal<Campaign3DViewParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {

        }
    }
}
