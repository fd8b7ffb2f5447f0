using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Sits on an Animator state and gives that state a random playback speed while it plays.
    /// </summary>
    public class PlaybackNaturalizerSmb : StateMachineBehaviour
    {
        // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
        private float defaultSpeed = 1f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            ApplyPlaybackSettings(animator, stateInfo, layerIndex);
        }
        // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            ResetToDefaults(animator);
        }

        private void ApplyPlaybackSettings(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Saves the speed in effect before the change so exit can restore it.
            defaultSpeed = animator.speed;
            AnimatorPlaybackNaturalizer playbackModifier = animator.GetComponent<AnimatorPlaybackNaturalizer>();

            // Without the component the speed stays as it was and the state still plays.
            if (playbackModifier == null)
            {
                Debug.LogFormat("[{0}] {1} not found on {2}. Continuing anyway with default values.", GetType().Name, typeof(AnimatorPlaybackNaturalizer).Name, animator.gameObject.name);
                return;
            }

            // Changes the whole Animator's speed, not only this state, until the state exits;
            // RandomOffset is not applied.
            animator.speed = playbackModifier.RandomSpeed;
        }

        private void ResetToDefaults(Animator animator)
        {
            // If another state entered in between, this restores the speed that state saw, not the
            // original one.
            animator.speed = defaultSpeed;
        }
    }
}
