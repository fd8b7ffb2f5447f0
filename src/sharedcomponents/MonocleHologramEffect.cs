using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace jalvabex.prirovex.sharedcomponents
{
    /// <summary>
    /// Monocle hologram shader effect of frame UI through decals
    /// </summary>
    [ExecuteInEditMode]
    public class MonocleHologramEffect : ImageEffectBase
    {
        #region Public Vars
        /// <summary>
        /// The static overlay texture
        /// </summary>
        public Texture overlayTexture;
        /// <summary>
        /// The wave map
        /// </summary>
        public Texture waveMap;
        /// <summary>
        /// The color of the overlay
        /// </summary>
        public Color32 overlayFill = new Color32(192, 219, 255, 214);
        /// <summary>
        /// The magnitude of the UV scrolling
        /// </summary>
        public float waveStrength = 0.05f;
        /// <summary>
        /// If the effect for the monocle is active or not
        /// </summary>
        public bool effectEnabled = true;
        #endregion Public Vars

        #region Unity Overrides
        /// <summary>
        /// base.Start may disable the component when image effects are not supported.
        /// </summary>
        protected override void Start()
        {
            // Disable if we don't support image effects
            base.Start();

            targetCamera = GetComponent<Camera>();
            // Makes the camera render a depth texture for the shader. This throws if the
            // GameObject has no Camera.
            targetCamera.depthTextureMode = DepthTextureMode.Depth;
        }

        // Called by camera to apply image effect
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // The keyword is switched every frame, so the flag selects the shader variant. The
            // blit still runs when the effect is disabled.
            if(effectEnabled)
            {
                material.EnableKeyword("_MONOCLE_HOLOGRAM_EFFECT_ENABLED");
            }
            else
            {
                material.DisableKeyword("_MONOCLE_HOLOGRAM_EFFECT_ENABLED");
            }

            // Shader inputs are pushed every frame, so inspector edits show immediately.
            material.SetTexture("_OverlayTex", overlayTexture);
            material.SetTexture("_WaveTex", waveMap);
            // Color32 converts to 0..1 floats, so an alpha of 214 becomes about 0.84.
            material.SetColor("_OverlayFill", overlayFill);
            material.SetFloat("_WaveStrength", waveStrength);
            Graphics.Blit(source, destination, material);
        }
        #endregion Unity Overrides

        private Camera targetCamera;
    }
}
