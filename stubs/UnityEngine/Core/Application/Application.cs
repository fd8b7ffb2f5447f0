// Stand-in for Unity: UnityEngine.Application (real folders, log event, Quit ends the frame loop).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string root;

        // The repository root: MONOCLE_ROOT, else the first folder above the program holding Monocle.sln.
        internal static string RepoRoot
        {
            get
            {
                if (root != null) return root;
                string env = Environment.GetEnvironmentVariable("MONOCLE_ROOT");
                if (!string.IsNullOrEmpty(env)) return root = Path.GetFullPath(env);
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Monocle.sln"))) return root = d.FullName;
                return root = Directory.GetCurrentDirectory();
            }
        }

        public static string dataPath => Path.Combine(RepoRoot, "src", "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity's per-platform folder, this is MONOCLE_PERSISTENT or a folder under
                // the system temp path, created on every read.
                string env = Environment.GetEnvironmentVariable("MONOCLE_PERSISTENT");
                string path = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "monocle-persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        /// <summary>
        /// Always a local network here, where Unity reports the device's current connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        public static string version
        {
            get
            {
                // Read from src/Assets/Resources/version, or "0.0.0" when absent, rather than from
                // Unity's build settings.
                string file = Path.Combine(dataPath, "Resources", "version");
                return File.Exists(file) ? File.ReadAllText(file).Trim() : "0.0.0";
            }
        }

        // Nothing to open here: the URL is logged.
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit() => Engine.quitRequested = true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[Exception in logMessageReceived] " + e);
            }
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            runInBackground = false;
            targetFrameRate = -1;
            root = null;
        }
    }
}
