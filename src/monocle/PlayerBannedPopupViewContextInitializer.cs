/*
 * Registers the banned-player popup with the context. Its view is paired with its mediator, and
 * its show signal is bound as one shared instance visible across contexts, so any context can
 * dispatch it and reach the mediator's listener. The setup and launch phases do nothing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class ShowPlayerBannedPopupViewSignal<T> : Signal<T> { }

    public class PlayerBannedPopupViewContextInitializer : IContextInitializer
    {
        #region context initializer
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            //Nothing to do here really.
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<PlayerBannedPopupView>().To<PlayerBannedPopupViewMediator>();

            // Because the binding is a cross-context singleton, every context that injects this
            // signal type gets this same instance, and a dispatch from any of them reaches the
            // listener the mediator adds.
            injectionBinder.Bind<ShowPlayerBannedPopupViewSignal<PlayerBannedPopupViewParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            //Nothing to do here really.
        }
        #endregion
    }
}
