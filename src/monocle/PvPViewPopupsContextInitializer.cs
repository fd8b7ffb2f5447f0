/*
 * A Strange context initializer for the PvP popups. Only mapBindings does any work: it pairs
 * PvPViewPopups with its mediator and binds the show signal declared here. addCoreComponents and
 * Launch are left empty.
 */
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.command.api;
using strange.extensions.signal.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class ShowPvPViewPopupsSignal<T> : Signal<T> { };

    public class PvPViewPopupsContextInitializer : IContextInitializer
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
            mediationBinder.Bind<PvPViewPopups>().To<PvPViewPopupsMediator>();
            // A cross-context singleton, so every context shares one signal instance and a
            // dispatch from elsewhere reaches listeners in this context.
            injectionBinder.Bind<ShowPvPViewPopupsSignal<PvPViewPopupsParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder,
                            IMediationBinder mediationBinder,
                            ICommandBinder commandBinder)
        {

        }

    }

}
