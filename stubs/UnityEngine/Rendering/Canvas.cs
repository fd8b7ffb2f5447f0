// Stand-in for Unity: UnityEngine.Canvas (the UI root; its scale factor and camera kept).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public Camera worldCamera { get; set; }
        public bool pixelPerfect { get; set; }
        public int sortingOrder { get; set; }
    }
}
