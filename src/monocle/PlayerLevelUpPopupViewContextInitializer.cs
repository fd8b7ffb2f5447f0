/*
 * Registers the level-up popup with the context. Its view is paired with its mediator. A
 * two-argument show signal, carrying the level-up response and a close callback, is bound as a
 * cross-context singleton so that any context can open the popup. The setup and launch phases are
 * empty.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class ShowPlayerLevelUpPopupViewSignal<T,U> : Signal<T, U> { }

    public class PlayerLevelUpPopupViewContextInitializer : IContextInitializer
    {
        #region context initializer
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            //Nothing to do here really.
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<PlayerLevelUpPopupView>().To<PlayerLevelUpPopupViewMediator>();

            // These type arguments must match the signal type the mediator injects, so that both
            // sides resolve to this same instance.
            injectionBinder.Bind<ShowPlayerLevelUpPopupViewSignal<LevelUpResponse,System.Action>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            //Nothing to do here really.
        }
        #endregion
    }
}
