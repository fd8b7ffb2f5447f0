/*
 * Moves a pulse toward a target territory, shrinks it to nothing on arrival, then destroys it.
 * Update does nothing until ActivatePulse sets a target. A static flag lets one pulse per frame
 * write the wave values into the shared material, and LateUpdate clears it.
 */
using System.Collections;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class PvP3DViewTerritoryPulse : MonoBehaviour
    {
        #region Serialized Inspector Properties

        [SerializeField] private MeshRenderer pulseRenderer;

        [SerializeField] private ParticleSystem pulseParticles;

        [Header("Waves")]
        [SerializeField] private Vector3 sinWaveA = new Vector3(0.8f, 50f, 0.8f);
        [SerializeField] private Vector3 sinWaveB = new Vector3(0.9f, 30f, 0.9f);

        [SerializeField] private string targetPropertyA = "_NoiseA";
        [SerializeField] private string targetPropertyB = "_NoiseB";

        [Header("Other")]
        [SerializeField] private float fadeDistance = 0.3f;
        [SerializeField] private float cutoffThreshold = 0.1f;

        [SerializeField] private float speed = 2f;

        #endregion

        #region Instance Variables

        private static float waveA = 0;

        private static float waveB = 0;

        /// <summary>
        /// The flag is shared by every pulse, so after the first pulse writes the waves in a frame
        /// the rest skip their write.
        /// </summary>
        private static bool waveHasUpdated;

        private Vector3 originalScale;

        private PvP3DViewTerritory pulseTarget;

        private bool isDestroyingSelf = false;

        #endregion

        #region Inspector

        private void OnValidate()
        {
            // Keeps the shrink band, which runs from cutoffThreshold up to fadeDistance, from
            // being inverted.
            if (fadeDistance < cutoffThreshold)
            {
                fadeDistance = cutoffThreshold;
            }
        }

        #endregion

        #region API methods

        public void ActivatePulse(PvP3DViewTerritory target)
        {
            originalScale = transform.localScale;
            pulseTarget = target;
            transform.LookAt(pulseTarget.transform.position);
        }

        #endregion

        #region Internal

        private void Update()
        {
            if (pulseTarget != null && !isDestroyingSelf)
            {
                if (!waveHasUpdated && pulseRenderer.sharedMaterial.HasProperty(targetPropertyA) && pulseRenderer.sharedMaterial.HasProperty(targetPropertyB))
                {
                    // With sinWaveA (0.8, 50, 0.8), the sine term spans -0.2 to 1.8, and Max lifts
                    // it to 0.8 to 1.8.
                    var currentWaveA = Mathf.Abs(Mathf.Max(sinWaveA.x, Mathf.Sin(Time.time * sinWaveA.y) + sinWaveA.z));
                    var currentWaveB = Mathf.Abs(Mathf.Max(sinWaveB.x, Mathf.Sin(Time.time * sinWaveB.y) + sinWaveB.z));
                    pulseRenderer.sharedMaterial.SetFloat(targetPropertyA, currentWaveA);
                    pulseRenderer.sharedMaterial.SetFloat(targetPropertyB, currentWaveB);

                    waveHasUpdated = true;
                }

                transform.position = Vector3.MoveTowards(transform.position, pulseTarget.transform.position, Time.deltaTime * speed);

                var distance = Vector3.Distance(transform.position, pulseTarget.transform.position);
                // With the default band of 0.1 to 0.3, a distance of 0.2 gives 1 - 0.5 = 0.5, so
                // the pulse is at half scale; at 0.1 it reaches zero scale.
                var fadePercentage = 1 - Mathf.Clamp01((distance - cutoffThreshold) / (fadeDistance - cutoffThreshold));

                if (distance <= fadeDistance)
                {
                    transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, fadePercentage);
                }

                if (distance <= cutoffThreshold)
                {
                    // The coroutine sets isDestroyingSelf before its first yield, which stops
                    // Update from starting it again.
                    if (pulseParticles != null)
                    {
                        StartCoroutine(DestroyPulse());
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }

        IEnumerator DestroyPulse()
        {
            isDestroyingSelf = true;

            var duration = pulseParticles.main.duration;
            var emission = pulseParticles.emission;
            // Stopping emission lets the particles already emitted play out during the wait before
            // the object is destroyed.
            emission.enabled = false;
            yield return new WaitForSeconds(duration + 0.1f);
            Destroy(gameObject);
        }

        private void LateUpdate()
        {
            // LateUpdate runs after every Update, so the next frame's first active pulse writes
            // the waves again.
            waveHasUpdated = false;
        }

        #endregion
    }
}
