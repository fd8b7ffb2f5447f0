// Stand-in for Unity: UnityEngine.UI.Graphic (colour and material of a UI element; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;

        Material _material;
        float _canvasAlpha = 1f;

        public Color color { get; set; } = Color.white;

        public virtual Material defaultMaterial => s_DefaultMaterial ?? (s_DefaultMaterial = new Material { name = "Default UI Material" });

        // Without a material of its own the graphic uses the default one.
        public virtual Material material
        {
            get => _material != null ? _material : defaultMaterial;
            set => _material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        // Fades the alpha the canvas renders the graphic with; nothing is drawn, so the fade is immediate.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => _canvasAlpha = alpha;
    }
}
