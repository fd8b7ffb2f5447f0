// Stand-in for Unity: UnityEngine.Profiling.Profiler (no profiler here: samples are ignored).
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}
