// Stand-in for Unity: UnityEngine.SystemInfo (no graphics device: nothing is drawn).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
        public static bool supportsImageEffects => false;
    }
}
