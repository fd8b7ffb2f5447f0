// Stand-in for Unity: the player's main loop. Extra entry for the host (player/) and the tests.
using System;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // Real time left between frames, so that time passes and web requests progress.
        const int frameSleepMilliseconds = 2;

        // One frame: Start, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, destroys.
        static void Frame()
        {
            Thread.Sleep(frameSleepMilliseconds);
            Time.Advance();
            Engine.Frame();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !Engine.quitRequested; i++) Frame();
        }

        // Runs frames until the condition holds (checked before each frame); false on timeout or quit.
        public static bool RunUntil(Func<bool> condition, double timeoutSeconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (true)
            {
                if (condition()) return true;
                if (Engine.quitRequested || DateTime.UtcNow >= end) return false;
                Frame();
            }
        }

        // Runs frames until Application.Quit or the time limit, then (on quit) sends OnApplicationQuit.
        public static void Run(double maxSeconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(maxSeconds);
            while (!Engine.quitRequested && DateTime.UtcNow < end) Frame();
            if (Engine.quitRequested) Engine.SendToAll("OnApplicationQuit");
        }

        public static bool quitRequested => Engine.quitRequested;

        // As Unity when the application goes to the background (true) and comes back (false).
        public static void Pause(bool paused) => Engine.SendToAll("OnApplicationPause", paused);

        // Destroys every object and clears all engine state (for tests).
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
        }
    }
}
