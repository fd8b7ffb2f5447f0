/*
 * Mediator that connects the injected training view to four signals. Setup hides the view and
 * start initialises it. Player-model updates call the view's OnPlayerModelUpdated. Highlight
 * requests reach the view's FtueNeedsHighlightElement, which receives a step and a callback that
 * takes that step. OnRemove detaches exactly what OnRegister attached.
 */
using System;
using strange.extensions.signal.impl;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class TrainingViewMediator : EventMediator
    {
        [Inject]
        public TrainingView view { get; set;}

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
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
            tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
		}

		public override void OnRemove()
		{
            // Removal works because delegates bound to methods of the same view instance compare
            // equal. If the view property were reassigned between register and remove, the old
            // view's listeners would stay attached.
            setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
            tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
		}

		protected void OnSetupDetected()
		{
            // Setup only hides the view, and Init waits for the start signal.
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

        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
	}
}
