/*
 * Holds inspector-set ranges from which random playback values are drawn. PlaybackNaturalizerSmb
 * reads RandomSpeed when a state is entered and uses it as the Animator's speed.
 */
using jalvabex.prirovex.monocle.assets;
using System;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Modifies desired animation by speed and or time offset.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    [DisallowMultipleComponent]
    public class AnimatorPlaybackNaturalizer : MonoBehaviour
    {
        [HideInInspector] public ICharacterController parentContainer;

        [SerializeField] private Vector2 speedRange = new Vector2(0.9f, 1.1f);
        [SerializeField] private Vector2 offsetRange = new Vector2(0f, 1f);
        /// <summary>
        /// Each read draws a new value, so the default (0.9, 1.1) plays a state anywhere from 10%
        /// slower to 10% faster.
        /// </summary>
        public float RandomSpeed { get { return UnityEngine.Random.Range(speedRange.x, speedRange.y); } }
        public float RandomOffset { get { return UnityEngine.Random.Range(offsetRange.x, offsetRange.y); } }

        private void OnValidate()
        {
            // Only the low bound gets a floor and only the high bound gets a ceiling, so a speed
            // range of (-0.5, 3) becomes (0, 2).
            speedRange = new Vector2(Mathf.Max(0, speedRange.x), Mathf.Min(2, speedRange.y));
            offsetRange = new Vector2(Mathf.Max(0, offsetRange.x), Mathf.Min(1, offsetRange.y));
        }
    }
}
