/*
 * Camera image effect that, on each rendered frame, passes its inherited material with angle,
 * center and radius to ImageEffects.RenderDistortion; angle is limited to 0–360 in the Inspector.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
    [ExecuteInEditMode]
    [AddComponentMenu ("Image Effects/Displacement/Twirl")]
    public class Twirl : ImageEffectBase {
        public Vector2 radius = new Vector2(0.3f, 0.3f);
        [Range(0f, 360f)]
        public float angle = 50;
        public Vector2 center = new Vector2(0.5f, 0.5f);

        // Called by camera to apply image effect
        void OnRenderImage (RenderTexture source, RenderTexture destination) {
            ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
        }
    }
}
