// Stand-in for Unity: UnityEngine.UI.Image (sprite and fill amount kept).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }
    }
}
