/*
 * Connects the injected InventoryItemFindView to app-wide signals: setup hides the view, start
 * initializes it, and player model updates go straight to the view's own handler. Listeners are
 * added in OnRegister and removed with the same delegates in OnRemove, so the signals stop calling
 * into the view once the mediator is removed.
 */
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowInventoryItemFindViewParams : IViewParams
    {
        /// <summary>
        /// Starts as an empty string rather than null, but the constructor overwrites it with
        /// whatever is passed in.
        /// </summary>
        public string currentInventoryItemID = string.Empty;

        public int currentItemQty;

        public ShowInventoryItemFindViewParams(string currentInventoryItemIDIn, int currentItemQtyIn)
        {
            currentInventoryItemID = currentInventoryItemIDIn;
            currentItemQty = currentItemQtyIn;
        }
    }

    public class InventoryItemFindViewMediator : EventMediator
    {
        [Inject]
        public InventoryItemFindView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public StartSignal readySignal { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            // The view's method is bound directly, so OnRemove must pass that same view method for
            // RemoveListener to match it.
            playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
        }

        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
            readySignal.RemoveListener(OnStartDetected);
            playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
        }

        protected void OnSetupDetected()
        {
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
