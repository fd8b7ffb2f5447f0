// Stand-in for Unity: UnityEngine.Screen (a fixed 1920x1080 screen; sleepTimeout kept).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
