// Stand-in for Unity: UnityEngine.Sprite (an image region and the texture it is cut from).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }
}
