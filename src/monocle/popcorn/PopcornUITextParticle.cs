/*
 * Same behaviour as PopcornTextParticle but on a TextMeshProUGUI component for canvas UI. It does
 * not derive from PopcornTextParticle, so PopcornEmitter.FirePopcorn never emits it.
 */
namespace jalvabex.prirovex.monocle.popcorn {
    using UnityEngine;
    using TMPro;

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class PopcornUITextParticle : PopcornParticle   {
        [SerializeField]
        private float baseFontSize = 0f;
        public PopcornTextConfig[] configs;

        protected TextMeshProUGUI tmproText;
        /// <summary>
        /// Copy of baseFontSize taken in Awake; config offsets are added to it.
        /// </summary>
        protected float cachedFontSize = 0;


        protected override void Awake() {
        	base.Awake();
            tmproText = GetComponent<TextMeshProUGUI>();
            cachedFontSize = baseFontSize;
            tmproText.fontSize = baseFontSize;
        }

        protected void OnEnable() {
            // Resets only the size on enable, so a size from an earlier config does not carry over
            // after reactivation; the color does carry over.
            tmproText.fontSize = baseFontSize;
        }

        //- - - - - - - - - - - - - - - - - //
        //
        // PUBLIC API
        //
        //- - - - - - - - - - - - - - - - - //
        public void Set(string value, PopcornDisplay state = PopcornDisplay.None) {
            SetText(value);
            SetConfiguration(state);
        }

        //- - - - - - - - - - - - - - - - - //
        //
        //BACKEND
        //
        //- - - - - - - - - - - - - - - - - //
        private void SetText(string value) {
            tmproText.text = value;
        }

        private void SetConfiguration(PopcornDisplay state) {
            // Every config whose state matches is applied in order, so the last match wins. With
            // no match, the previous style stays.
            foreach (PopcornTextConfig config in configs) {
                if (config.state == state) {
                    tmproText.color = config.color;
                    tmproText.fontSize = cachedFontSize + config.size;
                }
            }
        }
    }
}
