/*
 * Registers main menu wiring for a StrangeIoC context: MainMenuView gets MainMenuViewMediator.
 * ShowMainMenuViewSignal<NoParams> is bound as a single shared instance that other contexts can
 * inject. The core-component and launch steps do nothing.
 */
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Empty subclass that gives the show-main-menu signal its own type to bind and inject.
    /// </summary>
    public class ShowMainMenuViewSignal<T> : Signal<T>
    {
    }

    public class MainMenuViewContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<MainMenuView>().To<MainMenuViewMediator>();
            injectionBinder.Bind<ShowMainMenuViewSignal<NoParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }
    }
}
