// Stand-in for Unity: UnityEngine.Graphics (GPU copies; nothing is rendered).
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
