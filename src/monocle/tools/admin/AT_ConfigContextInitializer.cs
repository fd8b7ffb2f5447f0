/*
 * Registers the admin tool's configuration services with the injection binder. The local config
 * service and its loaded signal are each bound as a singleton shared across contexts, and Launch
 * adds nothing.
 */
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.command.api;

namespace jalvabex.prirovex.monocle.tools.admin
{
    using jalvabex.prirovex.sharedcomponents.core;

    public class AT_ConfigContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            // Core services
            injectionBinder.Bind<ILocalConfigService>().To<AT_ConfigService>().ToSingleton().CrossContext();
        }

        /// <summary>
        /// The signal needs a binding because AT_ConfigService injects it and dispatches it once
        /// the loader reports completion.
        /// </summary>
        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            // app bindings -- mostly core services, commands, mediations and signals
            injectionBinder.Bind<LocalConfigurationLoadedSignal>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {

        }
    }
}
