// Stand-in for Unity: UnityEngine.RenderTexture (a texture cameras render into; nothing is rendered).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        readonly int width;
        readonly int height;
        readonly int depth;
        bool created;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public bool Create()
        {
            created = true;
            return created;
        }

        // Tells the GPU the contents are not needed any more; there are none.
        public void DiscardContents()
        {
        }
    }
}
