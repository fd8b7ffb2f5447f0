/*
 * Registers the debug commands view with StrangeIoC. mapBindings pairs DebugCommandsView with its
 * mediator and binds both debug signals as singletons shared across contexts, so other contexts
 * receive the same signal instances. addCoreComponents and Launch do nothing.
 */
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class DebugCommandsViewContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<DebugCommandsView>().To<DebugCommandsViewMediator>();
            injectionBinder.Bind<ShowDebugCommandsViewSignal<NoParams>>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShowDebugLogSignal>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }
    }
}
