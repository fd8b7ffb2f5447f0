/*
 * Connects the chat bar view to three signals while the mediator is registered. A setup signal
 * hides the view. Chat message and PvP log signals go straight to the view's own handlers.
 * OnRemove detaches the same three handlers.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.chat.protocol;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
	public class ChatBarViewMediator : EventMediator
	{
        [Inject]
        public ChatBarView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public ChatMessageReceivedSignal chatMessageReceivedSignal { get; set; }

        [Inject]
        public PvpLogUpdatedSignal pvpLogUpdatedSignal { get; set; }

        public override void OnRegister ()
        {
            setupSignal.AddListener (OnSetupDetected);
            // The view's handlers are subscribed directly, with no mediator code in between, so
            // the view receives the signals exactly as they are dispatched.
            chatMessageReceivedSignal.AddListener (view.OnChatMessageReceived);
            pvpLogUpdatedSignal.AddListener (view.OnPvpLogUpdated);
        }

        public override void OnRemove()
        {
            // Each injected signal is null-checked before its listener is removed, so OnRemove
            // does not throw if a signal was never injected.
            if (setupSignal != null) {
                setupSignal.RemoveListener (OnSetupDetected);
            }
            if(chatMessageReceivedSignal != null)
            {
                chatMessageReceivedSignal.RemoveListener(this.view.OnChatMessageReceived);
            }
            if (pvpLogUpdatedSignal != null) {
                pvpLogUpdatedSignal.RemoveListener (view.OnPvpLogUpdated);
            }
        }

        protected void OnSetupDetected ()
		{
			if (this.view != null)
            {
				this.view.Hide ();
			}
		}
	}

}
