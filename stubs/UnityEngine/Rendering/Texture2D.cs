// Stand-in for Unity: UnityEngine.Texture2D.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        static Texture2D s_White;

        internal Texture2D() { }

        /// <summary>
        /// Holds no size or pixels in this stub, unlike Unity's small all-white texture.
        /// </summary>
        public static Texture2D whiteTexture => s_White ?? (s_White = new Texture2D { name = "UnityWhite" });
    }
}
