/*
 * Binds the PvP 3D view to application signals. While the mediator is registered, the show, hide,
 * player-model and Ftue highlight signals call the view's matching methods directly. The setup
 * signal hides the view, and the start signal initializes it. OnRemove removes the same listeners
 * OnRegister added, so the view stops reacting once the mediator goes away.
 */
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class PvP3DViewMediator : EventMediator
    {
        [Inject]
        public PvP3DView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public StartSignal readySignal { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public ShowPvP3DViewSignal<PvP3DViewParams> showPvP3DViewSignal { get; set; }

        [Inject]
        public HidePvP3DViewSignal hidePvP3DViewSignal { get; set; }

        [Inject]
        public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, System.Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }

        public override void OnRegister()
        {
            // Show and Hide are bound straight to the view, so any dispatch reaches it without
            // passing through this mediator.
            showPvP3DViewSignal.AddListener(view.Show);
            hidePvP3DViewSignal.AddListener(view.Hide);
            
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);

            tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
        }

        public override void OnRemove()
        {
            // Each RemoveListener passes the same method as its AddListener so the stored delegate
            // matches and is dropped.
            showPvP3DViewSignal.RemoveListener(view.Show);
            hidePvP3DViewSignal.RemoveListener(view.Hide);

            setupSignal.RemoveListener(OnSetupDetected);
            readySignal.RemoveListener(OnStartDetected);
            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);

            tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);
        }

        /// <summary>
        /// Unlike the direct bindings, this handler checks the view for null before hiding it.
        /// </summary>
        protected void OnSetupDetected()
        {
            if(view != null)
            {
                view.Hide();
            }
        }

        protected void OnStartDetected()
        {
            if (view != null)
            {
                // Init runs on every start signal while the mediator is registered.
                view.Init();
            }
        }

        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
    }
}
