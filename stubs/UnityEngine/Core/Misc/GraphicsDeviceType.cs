// Stand-in for Unity: UnityEngine.Rendering.GraphicsDeviceType (the value SystemInfo reports).
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Null = 4
    }
}
