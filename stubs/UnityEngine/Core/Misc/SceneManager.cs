// Stand-in for Unity: UnityEngine.SceneManagement.SceneManager. There are no scene files here: LoadScene, at the
// end of the frame as in Unity, destroys the current scene's objects and hands the name to the host (sceneLoader,
// set by player/ and the tests), which builds that scene's objects. Additive loads are logged and done at once.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host's part: builds the objects of the scene named.
        public static Action<string> sceneLoader;

        static string pending;

        public static void LoadScene(string sceneName)
        {
            Debug.Log("SceneManager.LoadScene: " + sceneName);
            pending = sceneName;
        }

        // End of frame: the scene asked for replaces the current one.
        internal static void LoadPending()
        {
            string name = pending;
            pending = null;
            if (name == null) return;
            foreach (GameObject g in Engine.gameObjects.ToArray())
                if (!g.destroyed && !g.isAsset && g.transform.parent == null) Engine.DestroyNow(g);
            sceneLoader?.Invoke(name);
        }

        internal static void Reset() => pending = null;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Debug.Log("SceneManager.LoadSceneAsync: " + sceneName + " " + mode);
            return new AsyncOperation(true);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return new AsyncOperation(true);
        }
    }
}
