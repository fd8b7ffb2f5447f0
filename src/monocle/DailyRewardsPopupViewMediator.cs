/*
 * Connects the popup view to app-wide signals: setup hides it, start initializes it, and the show
 * signal calls the view's Show directly. Each listener added on register is removed on remove, so
 * the view gets no further calls once its mediator goes away.
 */
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class DailyRewardsPopupViewMediator : EventMediator
    {
        [Inject]
        public DailyRewardsPopupView view { get; set; }
        [Inject]
        public SetupSignal setupSignal { get; set; }
        [Inject]
        public StartSignal readySignal { get; set; }
        [Inject]
        public ShowDailyRewardsPopupViewSignal showViewSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            showViewSignal.AddListener(view.Show);

        }

        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
            readySignal.RemoveListener(OnStartDetected);
            showViewSignal.RemoveListener(view.Show);
        }

        protected void OnSetupDetected()
        {
            // Skips the call when no view is present.
            if (view != null)
            {
                view.Hide();
            }
        }

        protected void OnStartDetected()
        {
            if (view != null)
            {
                view.Init();
            }
        }
    }
}
