// Stand-in for Unity: UnityEngine.Time (advanced by the frame loop with real elapsed time).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal static Stopwatch clock = Stopwatch.StartNew();
        internal static double lastFrameReal;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        // One frame's step: real time since the last frame, at most 1/3 s as in Unity.
        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            float real = (float)(now - lastFrameReal);
            lastFrameReal = now;
            unscaledDeltaTime = real;
            deltaTime = System.Math.Min(real, 1f / 3f) * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            clock = Stopwatch.StartNew();
            lastFrameReal = 0;
            time = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
