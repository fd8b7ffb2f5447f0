/*
 * Registers the training view's bindings for a strange context. Only mapBindings does any work,
 * because the other two hooks are empty.
 */
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using jalvabex.prirovex.monoclesandbox;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class TrainingViewContextInitializer : IContextInitializer
	{
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{

		}

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
            mediationBinder.Bind<TrainingView>().To<TrainingViewMediator>();
			// ToSingleton with CrossContext lets other contexts inject this same signal instance.
			// Injecting the signal with a different type argument would resolve to a different
			// binding.
			injectionBinder.Bind<ShowTrainingViewSignal<TrainingViewParams>>().ToSingleton().CrossContext();
		}

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
