// Stand-in for Unity: UnityEngine.SpriteRenderer (shows a sprite; a sprite here has no pixels and spans one unit).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        internal override Bounds LocalBounds => sprite != null ? new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)) : base.LocalBounds;
    }
}
