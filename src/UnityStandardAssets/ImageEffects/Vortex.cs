/*
 * Camera image effect that, on each rendered frame, passes its inherited material with angle,
 * center and radius to ImageEffects.RenderDistortion; unlike Twirl, angle has no Inspector range.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
    [ExecuteInEditMode]
    [AddComponentMenu ("Image Effects/Displacement/Vortex")]
    public class Vortex : ImageEffectBase {
        public Vector2 radius = new Vector2(0.4f, 0.4f);
        public float angle = 50;
        public Vector2 center = new Vector2(0.5f, 0.5f);

        // Called by camera to apply image effect
        void OnRenderImage (RenderTexture source, RenderTexture destination) {
            ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
        }
    }
}
