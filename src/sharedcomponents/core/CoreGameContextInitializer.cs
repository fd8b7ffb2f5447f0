using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class CoreGameContextInitializer : IContextInitializer {

        public CoreGameContextInitializer() {
        }

        public void addCoreComponents (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
            // Both services are singletons shared across contexts, so each child context gets the
            // same instance.
            injectionBinder.Bind<ICSService> ().To<HelpShiftService> ().ToSingleton ().CrossContext ();
            injectionBinder.Bind<IAnalyticsService> ().To<DeltaDNAService> ().ToSingleton ().CrossContext ();

            // since Strange framework has been bound to CoreContextInitializer, we'll need to unbind the Strange commandBinder
            // so that we can add the signal command binder on top of Strange.
            // in some cases you may want to bind both the Strange and the Signal command binders together
            injectionBinder.Unbind<ICommandBinder> ();
            //Then add the desired binder, in this case the signalCommand binder
            injectionBinder.Bind<ICommandBinder> ().To<SignalCommandBinder> ().ToSingleton ();
        }

        public void mapBindings (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
            // Once unbinds the command after its first run, so setup happens a single time.
            commandBinder.Bind<SetupSignal>().To<SetupGameCommand>().Once();

            /// player settings
            injectionBinder.Bind<PlayerModelUpdatedSignal> ().ToSingleton().CrossContext();

            // Cross-context singletons let other contexts listen to the same signal instance.
            injectionBinder.Bind<UpdateProgressBarSignal<float, string>> ().ToSingleton().CrossContext();
            injectionBinder.Bind<ShowSplashScreenSignal<SplashScreenViewParams>>().ToSingleton().CrossContext();

            // Not Once, so every dispatch creates and runs a new RunCSCommand.
            commandBinder.Bind<RunCSSignal<CSInstructionsInfo>> ().To<RunCSCommand> ();
        }

        public void Launch (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
            //This method is intentionally empty
        }
    }
}
