/*
 * Declares the signal that opens the guild popups and registers that view's wiring. mapBindings
 * maps the GuildViewPopups view to its mediator and binds the signal as a cross-context singleton,
 * so GuildView's dispatch reaches the popups. The other two initializer steps do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.framework.api;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// This is an empty generic subclass, so injection can tell this signal apart from other
    /// Signal&lt;T&gt; bindings.
    /// </summary>
    public class ShowGuildViewPopupsSignal<T> : Signal<T>
    {}

    public class GuildViewPopupsContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder,
                                       IMediationBinder mediationBinder,
                                       ICommandBinder commandBinder)
        {
            return;
        }

        public void mapBindings(IInjectionBinder injectionBinder,
                                 IMediationBinder mediationBinder,
                                 ICommandBinder commandBinder)
        {
            mediationBinder.Bind<GuildViewPopups>().To<GuildViewPopupsMediator>();
            // As a cross-context singleton, GuildView and GuildViewPopupsMediator share one signal
            // instance.
            injectionBinder.Bind<ShowGuildViewPopupsSignal<GuildViewPopupsParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder,
                            IMediationBinder mediationBinder,
                            ICommandBinder commandBinder)
        {
            return;
        }
    }
}
