/*
 * Connects SquadSelectionView to application signals. On registration it subscribes to the setup,
 * start, FTUE highlight and player-model signals, and on removal it unsubscribes the same
 * handlers. A setup signal hides the view and a start signal initializes it; highlight requests
 * and player-model updates go straight to view methods.
 */
using System;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
	public class SquadSelectionViewMediator : EventMediator
	{
        [Inject]
        public SquadSelectionView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public StartSignal readySignal { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            // Method-group delegates compare equal by target and method, so the matching
            // RemoveListener in OnRemove detaches this listener.
            tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);

            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
        }

        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
            readySignal.RemoveListener(OnStartDetected);
            tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);

            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
        }

        protected void OnSetupDetected()
        {
            // If no view is bound, the signal does nothing.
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

        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
    }
}
