/*
 * Declares a generic signal for showing the events view, and an initializer that does its work
 * only in the mapping phase. That phase pairs EventsView with EventsViewMediator and binds the
 * signal, closed over EventsViewParams, as one shared instance that other contexts can see.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Generic signal for showing Events view
    /// <seealso cref="jalvabex.prirovex.sharedcomponents.core.IViewParams"/>
    /// </summary>
    public class ShowEventsViewSignal<T>: strange.extensions.signal.impl.Signal<T>
    {
        #region Constructors
        public ShowEventsViewSignal()
        {
        }
        #endregion
    }   

    public class EventsViewContextInitializer: IContextInitializer
    {
        #region Methods
        public void addCoreComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			// NOOP
		}
        
        public void mapBindings(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
        {
            mediationBinder.Bind<EventsView>().To<EventsViewMediator>();
            // Only this closed generic form is bound. A ShowEventsViewSignal with any other type
            // argument is a different injection key that this binding does not cover.
            injectionBinder.Bind<ShowEventsViewSignal<EventsViewParams>>().ToSingleton().CrossContext();
        }
        
		public void Launch(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			// NOOP
		}
        #endregion
    }
}
