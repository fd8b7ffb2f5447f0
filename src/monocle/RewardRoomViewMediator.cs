/*
 * Listens to the setup signal from registration until removal. Each dispatch hides the reward
 * room, which also stops its coroutines, so a presentation still running is cut off. OnRemove
 * takes the listener off, so a removed view gets no later calls.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Hides the reward room when setup is detected; GameUIManager shows it.
    /// </summary>
    public class RewardRoomViewMediator : EventMediator
    {
        [Inject]
        public RewardRoomView view { get; set; }

        [Inject]
        public SetupSignal setupSignal { get; set; }

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
        }

        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
        }

        protected void OnSetupDetected()
        {
            if (view != null)
            {
                view.Hide();
            }
        }
    }
}
