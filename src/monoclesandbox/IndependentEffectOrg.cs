/*
 * Drives one visual effect through a single animator parameter, given as a hash plus a type.
 * PlayEffect fires the parameter when it is a trigger, EnableEffect sets it when it is a bool, and
 * either can also play a random clip from the audio pool. With no animator, both only play audio.
 * ProjectileEffectOrg overrides PlayEffect. GetAnimationLengthTime reports the longest relevant
 * clip length in seconds.
 */
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Controller for an effect that can be played directly on a parent object.
    /// </summary>
    public class IndependentEffectOrg : MonoBehaviour
    {
        /// <summary>
        /// Name of this effect as referenced through the Battle Skill Animation Library.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return gameObject.name;
            }
        }

        [Header("References")]
        public Animator animator;
        public CharacterAudioPool audioPool;
        public bool playSoundOnStart = false;
        public ICharacterController parentController;
        public float destructionTime = 3f;

        [Header("Animation Settings")]
        [AnimatorParameterHash]
        [SerializeField] protected int parameterNameHash = -21270140;
        [SerializeField] protected AnimatorControllerParameterType parameterType = AnimatorControllerParameterType.Trigger;

        /// <summary>
        /// A Bool-type parameter is left untouched here; only EnableEffect sets bools.
        /// </summary>
        [ContextMenu("Play Effect")]
        public virtual void PlayEffect()
        {
            // Check effect type
            if (animator != null && parameterType == AnimatorControllerParameterType.Trigger)
            {
                animator.SetTrigger(parameterNameHash);
            }

            // Play sound
            if (playSoundOnStart || animator == null)
            {
                // Audio plays when requested, and always when there is no animator, so an
                // audio-only effect still makes its sound.
                PlayAudio();
            }
        }

        public virtual void EnableEffect(bool value)
        {
            // Check effect type
            if (animator != null && parameterType == AnimatorControllerParameterType.Bool)
            {
                animator.SetBool(parameterNameHash, value);
            }

            // Play sound
            if (playSoundOnStart || animator == null)
            {
                PlayAudio();
            }
        }

        /// <summary>
        /// Returns 0 without an animator. Once the animator is initialized, it takes the longest
        /// clip playing on layer 0. Before that it falls back to the longest clip in the
        /// controller, so clips of 0.5 s and 1.2 s give 1.2.
        /// </summary>
        public virtual float GetAnimationLengthTime()
        {
            if (animator == null)
            {
                return 0f;
            }

            float returnValue = 0f;

            if (animator.isInitialized)
            {
                AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);

                for (int i = 0; i < clipInfo.Length; i++)
                {
                    AnimationClip clip = clipInfo[i].clip;

                    if (returnValue < clip.length)
                    {
                        returnValue = clip.length;
                    }
                }
            }
            else
            {
                if (animator.runtimeAnimatorController != null)
                {
                    foreach (var clip in animator.runtimeAnimatorController.animationClips)
                    {
                        if (returnValue < clip.length)
                        {
                            returnValue = clip.length;
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// A missing AudioManager is logged and skipped. With no pool nothing plays, and a pool
        /// that returns no clip is logged instead of played.
        /// </summary>
        protected virtual void PlayAudio()
        {
            if (AudioManager.GetInstance() == null)
            {
                Debug.Log("Audiomanager is null - no playback of effect audio.");
                return;
            }

            if (audioPool != null)
            {
                Debug.LogFormat("[{0}] Playing audio from pool {1}.", GetType().Name, audioPool);

                AudioClip clip = audioPool.GetAnyAudioClip();

                if (clip == null)
                {
                    Debug.LogFormat("[{0}] Audio clip not found: {1}.", GetType().Name, Name);
                    return;
                }

                AudioManager.GetInstance().PlayOneShotClip(clip);

                Debug.LogFormat("[{0}] Playing audio clip {1}.", GetType().Name, clip);
            }
        }

        [ContextMenu("Toggle Effect")]
        public virtual void ToggleEffect()
        {
            if (animator != null)
            {
                // Writes the inverse of the current bool through EnableEffect, so the visible
                // toggle works only when parameterType is Bool.
                EnableEffect(!animator.GetBool(parameterNameHash));
            }
        }

        /// <summary>
        /// Validator for both menu items, which are enabled only in Play mode.
        /// </summary>
        [ContextMenu("Play Effect", true)]
        [ContextMenu("Toggle Effect", true)]
        protected bool VerifyIsPlaying()
        {
            return Application.isPlaying;
        }

        #region Animation Events

        /// <summary>
        /// Plays audio from an animation event whatever playSoundOnStart says.
        /// </summary>
        public virtual void OnImpactEvent()
        {
            PlayAudio();
        }

        #endregion
    }
}
