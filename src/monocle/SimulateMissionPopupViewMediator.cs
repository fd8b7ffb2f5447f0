/*
 * Wires a simulate-mission popup into a Strange context. The initializer binds the view to its
 * mediator and registers the show signal as a cross-context singleton. The mediator hands that
 * signal's parameters to the view and hides the view on setup. Only mapBindings does work; the
 * other two initializer steps are empty.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.mediation.api;
using strange.extensions.injector.api;
using strange.framework.api;
using strange.extensions.context.api;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class ShowSimulateMissionPopupViewSignal<T> : strange.extensions.signal.impl.Signal<T>{ }

    public class SimulateMissionPopupViewContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
        {
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
        {
            mediationBinder.Bind<SimulateMissionPopupView>().To<SimulateMissionPopupViewMediator>();
            // Binding it CrossContext shares one instance of the show signal with other contexts,
            // so code there can dispatch it and reach this mediator's view.
            injectionBinder.Bind<ShowSimulateMissionPopupViewSignal<SimulateMissionPopupViewParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
        {
        }
    }

    /// <summary>
    /// Payload of the show signal; its single field carries the mission definition that is passed
    /// to the view's Show.
    /// </summary>
    public class SimulateMissionPopupViewParams
    {
        public MissionDefinitionInfo missionDefinitionInfo;
    }

    public class SimulateMissionPopupViewMediator : EventMediator
    {
    	[Inject]
        public SimulateMissionPopupView view {get;set;}

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public ShowSimulateMissionPopupViewSignal<SimulateMissionPopupViewParams> showSimulateMissionPopupViewSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener (OnSetupDetected);
            // Show is registered as the listener itself, so each dispatch passes its
            // SimulateMissionPopupViewParams straight to the view.
            showSimulateMissionPopupViewSignal.AddListener (view.Show);
        }

        public override void OnRemove()
        {
            // These removals pass the same method groups that OnRegister added, so both listeners
            // are detached when the view is removed.
            setupSignal.RemoveListener (OnSetupDetected);
            showSimulateMissionPopupViewSignal.RemoveListener (view.Show);
        }

        protected void OnSetupDetected()
        {
            if(view != null)
            {
                view.Hide ();
            }
        }
    }
}
