/*
 * Connects the main menu view to shared signals for as long as the mediator is registered.
 * OnRegister subscribes view handlers to setup, start, new config version and FTUE highlight
 * signals, plus a local relay for player model updates. OnRemove detaches the same handlers. Each
 * listener added must be removed there, or the signal keeps calling into a view that is gone.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
	public class MainMenuViewMediator : EventMediator
    {
        [Inject]
		public MainMenuView view { get; set; }

        [Inject]
		public SetupSignal setupSignal { get; set; }

        [Inject]
		public StartSignal readySignal { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public NewConfVersionAvailableSignal newConfVersionAvailableSignal { get; set; }

       	[Inject]
        public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, System.Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }

		/// <summary>
		/// readySignal is typed StartSignal and drives the view's start handler.
		/// </summary>
		public override void OnRegister()
		{
			setupSignal.AddListener(view.OnSetupDetected);
			readySignal.AddListener(view.OnStartDetected);
            newConfVersionAvailableSignal.AddListener(view.OnNewVersionDetected);

            tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
            playerModelUpdatedSignal.AddListener(OnPlayerModelUpdated);
        }

		public override void OnRemove()
		{
			setupSignal.RemoveListener(view.OnSetupDetected);
			readySignal.RemoveListener(view.OnStartDetected);
            // If this signal was never injected, the removal is skipped rather than throwing.
            if(newConfVersionAvailableSignal != null)
            {
                newConfVersionAvailableSignal.RemoveListener(view.OnNewVersionDetected);
            }
            tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);

            if (playerModelUpdatedSignal != null)
            {
                playerModelUpdatedSignal.RemoveListener(OnPlayerModelUpdated);
            }
        }

        /// <summary>
        /// Relays the parameterless update to the view; the same method reference must be passed to
        /// RemoveListener for it to match.
        /// </summary>
        protected void OnPlayerModelUpdated()
        {
            view.OnPlayerModelUpdated();
        }
    }
}
