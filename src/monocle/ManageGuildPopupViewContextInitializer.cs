/*
 * Registers the guild management popup with the context. Its view gets
 * ManageGuildPopupViewMediator, and its show signal is bound as a single cross-context instance.
 * Only mapBindings does work; the other two hooks are empty.
 */
using UnityEngine;

using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.api;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// One-payload signal, bound below with NoParams as its type argument.
    /// </summary>
    public class ShowManageGuildPopupViewSignal<T> : strange.extensions.signal.impl.Signal<T> {}

    public class ManageGuildPopupViewContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder,
                                      IMediationBinder mediationBinder,
                                      ICommandBinder commandBinder)
        {
        }

        public void mapBindings(IInjectionBinder injectionBinder,
                                IMediationBinder mediationBinder,
                                ICommandBinder commandBinder)
        {
            mediationBinder.Bind<ManageGuildPopupView>().To<ManageGuildPopupViewMediator>();
            // Singleton plus CrossContext means dispatchers in other contexts reach the same
            // instance the mediator listens on.
            injectionBinder.Bind<ShowManageGuildPopupViewSignal<jalvabex.prirovex.sharedcomponents.core.NoParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder,
                           IMediationBinder mediationBinder,
                           ICommandBinder commandBinder)
        {
        }
    }
}
