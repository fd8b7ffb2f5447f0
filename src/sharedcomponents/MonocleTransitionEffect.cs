using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace jalvabex.prirovex.sharedcomponents
{   

    /// <summary>
    /// Monocle transition effect of frame UI through decals
    /// </summary>
    public class MonocleTransitionEffect : ImageEffectBase
    {
        #region Public Vars
        /// <summary>
        /// The wipe mask texture to use
        /// </summary>
        public Texture wipeMask;

        /// <summary>
        /// The camera that we need to be wipin from
        /// </summary>
        public Camera targetCamera;

        /// <summary>
        /// The wipe value that dictates how much is blended
        /// </summary>
        [Range(0, 1.0f)]
        public float wipeValue = .0f;

        /// <summary>
        /// The softness factor on the wipe
        /// </summary>
        [Range(0.001f, .5f)]
        public float softness = 1e-3f;
        #endregion Public Vars

        #region Unity Overrides
        // Called by camera to apply image effect
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // This component has no ExecuteInEditMode, so the wipe only renders in play mode.
            material.SetTexture("_MaskTex", wipeMask);
            // targetCamera must be assigned and must render into a texture, for example one from
            // SetupRenderTexture. Otherwise the second image is missing.
            material.SetTexture("_MainTex2", targetCamera.targetTexture);
            material.SetFloat("_Wipe", wipeValue);
            // The Range keeps softness at 0.001 or above.
            material.SetFloat("_Softness", softness);
            Graphics.Blit(source, destination, material);
        }
        #endregion Unity Overrides
    }
}
