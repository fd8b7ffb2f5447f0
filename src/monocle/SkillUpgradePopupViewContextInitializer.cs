/*
 * Registers the skill upgrade popup with Strange. The view is mediated by
 * SkillUpgradePopupViewMediator, and its show signal is bound as a cross-context singleton. The
 * mediator subscribes to the setup, start, show and player-model signals on register and removes
 * the same listeners on removal. Setup hides the view and start initialises it. The show signal
 * populates the view with a skill and card state, and player-model updates go straight to the
 * view.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.command.api;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class SkillUpgradePopupViewContextInitializer : IContextInitializer
    {
        #region IContextInitializer implementation
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {

        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<SkillUpgradePopupView>().To<SkillUpgradePopupViewMediator>();
            // A single cross-context instance lets code in other contexts dispatch the signal and
            // reach the listener added in OnRegister.
            injectionBinder.Bind<ShowSkillUpgradePopupViewSignal<SkillDefinitionInfo, CardStateInfo>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            
        }
        #endregion
    }

    public class SkillUpgradePopupViewMediator : EventMediator
    {
        [Inject]
        public SkillUpgradePopupView view { get; set; }
        [Inject]
        public SetupSignal setupSignal { get; set; }
        [Inject]
        public StartSignal readySignal { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public ShowSkillUpgradePopupViewSignal<SkillDefinitionInfo, CardStateInfo> showViewSignal { get; set; }

        /// <summary>
        /// The show and player-model signals are wired directly to view methods, bypassing the
        /// mediator's own handlers.
        /// </summary>
        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            showViewSignal.AddListener(view.PopulateAndShow);
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
        }

        /// <summary>
        /// Removes exactly the listeners added in OnRegister, so a removed view no longer receives
        /// dispatches.
        /// </summary>
        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
            readySignal.RemoveListener(OnStartDetected);
            showViewSignal.RemoveListener(view.PopulateAndShow);
            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
        }

        //Handlers
        protected void OnSetupDetected()
        {
            // Hides the view when the setup signal fires.
            if (view != null)
            {
                view.Hide();
            }
        }

        protected void OnStartDetected()
        {
            // Initialises the view when the start signal fires.
            if (view != null)
            {
                view.Init();
            }
        }

        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
    }
}
