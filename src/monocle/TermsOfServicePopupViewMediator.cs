/*
 * Wires the injected view to three signals: setup hides it, start initialises it, and the show
 * signal calls its Show directly. OnRemove detaches the same handlers that OnRegister attached.
 */
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class TermsOfServicePopupViewMediator : EventMediator
    {
        [Inject]
        public TermsOfServicePopupView view { get; set;}

        [Inject]
        public SetupSignal setupSignal { get; set; }

		[Inject]
		public StartSignal readySignal { get; set; }

		[Inject]
		public ShowTermsOfServicePopupViewSignal showViewSignal { get; set; }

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
			// A new view.Show delegate still removes the one added earlier, because delegates to
			// the same method on the same instance compare equal.
			showViewSignal.RemoveListener(view.Show);
		}

		protected void OnSetupDetected()
		{
            if (this.view != null)
            {
                this.view.Hide();
            }
		}

		protected void OnStartDetected()
		{
            if (this.view != null)
            {
                view.Init();
			}
		}
	}
}
