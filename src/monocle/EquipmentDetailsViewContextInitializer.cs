/*
 * Declares a generic signal for showing the equipment details view, and an initializer that does
 * its work only in the mapping phase. That phase pairs EquipmentDetailsView with its mediator and
 * binds the signal, closed over EquipmentDetailsViewParams, as one shared instance that other
 * contexts can see.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Generic signal for showing InteractEquipmentDetailsView
    /// <seealso cref="jalvabex.prirovex.sharedcomponents.core.IViewParams"/>
    /// </summary>
    public class ShowEquipmentDetailsViewSignal<T>: strange.extensions.signal.impl.Signal<T>
    {
        #region Constructors
        public ShowEquipmentDetailsViewSignal()
        {
        }
        #endregion
    }   

    public class EquipmentDetailsViewContextInitializer: IContextInitializer
    {
        #region Methods
        public void addCoreComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			// NOOP
		}
        
        public void mapBindings(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
        {
            mediationBinder.Bind<EquipmentDetailsView>().To<EquipmentDetailsViewMediator>();
            // Each closed generic type is a separate injection key. So only the
            // EquipmentDetailsViewParams form of the signal resolves from this binding, and every
            // injector gets that single instance.
            injectionBinder.Bind<ShowEquipmentDetailsViewSignal<EquipmentDetailsViewParams>>().ToSingleton().CrossContext();
        }
        
		public void Launch(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			// NOOP
		}
        #endregion
    }
}
