/*
 * Registers the 3D PvP view with the binders by pairing the view with its mediator and binding its
 * show and hide signals as single shared instances. Only mapBindings does any work; the other two
 * hooks are empty.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class PvP3DViewContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<PvP3DView>().To<PvP3DViewMediator>();

            // CrossContext lets other contexts inject this same signal instance, so a show
            // dispatched elsewhere reaches listeners bound here.
            injectionBinder.Bind<ShowPvP3DViewSignal<PvP3DViewParams>>().ToSingleton().CrossContext();
            injectionBinder.Bind<HidePvP3DViewSignal>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }
    }
}
