/*
 * Exposes play, stop, clear, pause-toggle and delayed play or stop of the attached ParticleSystem
 * as public methods that animation events can call. Every call passes true, so child particle
 * systems are affected too.
 */
using System;
using System.Collections;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    [RequireComponent(typeof(ParticleSystem))]
    [AddComponentMenu("Sandbox/Animation/Particle Event Controller")]
    public class SandboxParticleEventController : MonoBehaviour
    {
        private ParticleSystem m_Particle;

        private void Awake()
        {
            // The system is cached in Awake, so none of these methods may run before Awake.
            m_Particle=GetComponent<ParticleSystem>();
        }

        #region Animation Event Methods

        public void PlayParticleImmediate()
        {
            m_Particle.Play(true);
        }

        public void StopParticleImmediate()
        {
            m_Particle.Stop(true);
        }

        public void ClearParticleImmediate()
        {
            m_Particle.Clear(true);
        }

        public void ToggleParticle()
        {
            // Only a paused system resumes; a playing or stopped one is paused instead.
            if (m_Particle.isPaused)
            {
                PlayParticleImmediate();
            }
            else
            {
                m_Particle.Pause(true);
            }
        }

        public void DelayPlayParticle(float delay)
        {
            StartCoroutine(DelayParticleRoutine(PlayParticleImmediate, delay));
        }

        public void DelayStopParticle(float delay)
        {
            StartCoroutine(DelayParticleRoutine(StopParticleImmediate, delay));
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so the delay stretches with Time.timeScale. A pending
        /// call is lost if this component's coroutines are stopped.
        /// </summary>
        private IEnumerator DelayParticleRoutine(Action callback, float delay)
        {
            yield return new WaitForSeconds(delay);
            callback();
        }

        #endregion
    }
}
