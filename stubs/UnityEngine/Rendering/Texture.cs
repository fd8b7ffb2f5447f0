// Stand-in for Unity: UnityEngine.Texture (an image; no pixels are kept).
namespace UnityEngine
{
    public class Texture : Object
    {
        internal Texture() { }
    }
}
