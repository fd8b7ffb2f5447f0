// Stand-in for Unity: UnityEngine.DepthTextureMode.
namespace UnityEngine
{
    [System.Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
    }
}
