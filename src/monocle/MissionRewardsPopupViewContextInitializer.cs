/*
 * Registers the mission rewards popup with the context. Its view gets
 * MissionRewardsPopupViewMediator, and its show signal is bound as a single cross-context instance
 * taking MissionRewardsPopupViewParams. Only mapBindings does work; the other two hooks are empty.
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
    /// One-payload signal, bound below with the rewards popup parameters as its payload.
    /// </summary>
    public class ShowMissionRewardsPopupViewSignal<T> : strange.extensions.signal.impl.Signal<T> {}

    public class MissionRewardsPopupViewContextInitializer : IContextInitializer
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
            mediationBinder.Bind<MissionRewardsPopupView>().To<MissionRewardsPopupViewMediator>();
            // Singleton plus CrossContext lets other contexts dispatch to the same instance the
            // mediator listens on.
            injectionBinder.Bind<ShowMissionRewardsPopupViewSignal<MissionRewardsPopupViewParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder,
                           IMediationBinder mediationBinder,
                           ICommandBinder commandBinder)
        {
        }
    }
}
