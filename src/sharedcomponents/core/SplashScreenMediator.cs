using UnityEngine;
using System;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.sharedcomponents.core {
    /*
     * This Mediator connects the splash screen view to the startup signals.
    */
    public class SplashScreenMediator : EventMediator {

        /*
         * the SplashScreenView injection point, whose Mediator this is.
         */
        [Inject]
        public SplashScreenView view { get; set; }

        /*
         * These are the messages being sent and that we want to listen for
         */
        [Inject]
        public StartSignal gameReady { get; set; }
        [Inject]
        public SetupSignal gameSetup { get; set; }

        [Inject]
        public UpdateProgressBarSignal<float, string> progressBarUpdate { get; set; }

        [Inject]
        public ShowSplashScreenSignal<SplashScreenViewParams> showSplashScreenSignal { get; set; }

        /*
         * This is called by the framework when the scripts that reference
         * this mediator class are ready and mediators can start working
         */
        public override void OnRegister() {
            // "Add eventListeners" should usually go in OnRegister in mediators
            gameReady.AddListener(OnGameReady);
            gameSetup.AddListener(OnGameSetup);
            progressBarUpdate.AddListener(OnProgressBarUpdate);
            // view.Show is passed as a method group; removal in OnRemove relies on it matching
            // this same delegate.
            showSplashScreenSignal.AddListener(view.Show);
        }

        public override void OnRemove() {
            // This is unlikely to be called for the SplashScreenMediator but it's good practice to 
            // specify stuff you'd like to destory/happen when this mediator is removed from the game.
            gameReady.RemoveListener(OnGameReady);
            gameSetup.RemoveListener(OnGameSetup);
            progressBarUpdate.RemoveListener(OnProgressBarUpdate);
            showSplashScreenSignal.RemoveListener(view.Show);
        }

        /// <summary>
        /// Only sets the flag; the view's own Update hides and destroys it, so this is safe to call
        /// before the view is shown or while it is inactive.
        /// </summary>
        protected void OnGameReady() {
            // Calling this sets the selfDestroy flag on the splash screen, which hides and
            // deletes the splash screen on its next update.
            view.selfDestroy = true;
        }
        protected void OnGameSetup() {
            // Activates the view before Show is dispatched, so the progress bar and labels exist
            // when the first progress update arrives.
            view.gameObject.SetActive(true);
        }

        /// <summary>
        /// The value may fall outside 0 to 1; the view clamps it, so callers can pass raw
        /// fractions.
        /// </summary>
        protected void OnProgressBarUpdate(float v, string waitLog) {
            view.UpdateProgressBar(v, waitLog);
        }
    }

    /// <summary>
    /// Carries the callback the view fires once loading is complete and the minimum display time
    /// has passed or the player tapped.
    /// </summary>
    public class SplashScreenViewParams : IViewParams {
        public Action splashScreenRequirementsMetCallback;
    }
}
