/*
 * Maps DebugPerformanceView to DebugPerformanceViewMediator in the mediation binder. The
 * core-component and launch phases do nothing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class DebugPerformanceViewContextInitializer: IContextInitializer
    {
        #region Methods
        public void addCoreComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			// NOOP
		}
        
        public void mapBindings(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
        {
            // No signals are bound here, so the SetupSignal and StartSignal that the mediator
            // injects have to come from bindings made elsewhere.
            mediationBinder.Bind<DebugPerformanceView>().To<DebugPerformanceViewMediator>();
        }
        
		public void Launch(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			// NOOP
		}
        #endregion
    }
}
