/*
 * Registers the player details popup with the context. Its view is paired with its mediator. Two
 * cross-context singleton show signals are bound: one takes a player ID string and the other a
 * loaded PlayerInfo. The name-change signal is mapped to ChangePlayerNameCommand, so each dispatch
 * creates and runs that command. The setup and launch phases do nothing.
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
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class ShowPlayerDetailsPopupViewSignal<T> : Signal<T> { }

    public class PlayerDetailsPopupViewContextInitializer : IContextInitializer
    {
        #region context initializer
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            //Nothing to do here really.
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<PlayerDetailsPopupView>().To<PlayerDetailsPopupViewMediator>();

            // Both show signals are cross-context singletons, so code in any context can open the
            // popup by ID or with a profile it already holds.
            injectionBinder.Bind<ShowPlayerDetailsPopupViewSignal<string>>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShowPlayerDetailsPopupViewSignal<PlayerInfo>>().ToSingleton().CrossContext();
            
            // The ChangePlayerNameParams passed to Dispatch is the object the command receives
            // through its injected parameters property.
            commandBinder.Bind<ChangePlayerNameSignal<ChangePlayerNameParams>>().To<ChangePlayerNameCommand>();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            //Nothing to do here really.
        }
        #endregion
    }
}
