// Stand-in for Unity: UnityEngine.SceneManagement.SceneManager. There are no scene files here: LoadScene, at the
// end of the frame as in Unity, destroys the current scene's objects and hands the name to the host (sceneLoader,
// set by player/ and the tests), which builds that scene's objects. An additive load builds them beside the current
// scene's at once; its unload destroys them.
using System;
using System.Collections.Generic;
using System.Linq;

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

        internal static void Reset()
        {
            pending = null;
            additive.Clear();
        }

        // The objects that each additively loaded scene added at its root.
        static readonly Dictionary<string, List<GameObject>> additive = new Dictionary<string, List<GameObject>>();

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Debug.Log("SceneManager.LoadSceneAsync: " + sceneName + " " + mode);
            HashSet<GameObject> before = new HashSet<GameObject>(Engine.gameObjects);
            sceneLoader?.Invoke(sceneName);
            additive[sceneName] = Engine.gameObjects.Where(g => !before.Contains(g) && !g.isAsset && g.transform.parent == null).ToList();
            return new AsyncOperation(true);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (additive.TryGetValue(sceneName, out List<GameObject> roots))
                foreach (GameObject g in roots) Object.Destroy(g);
            additive.Remove(sceneName);
            return new AsyncOperation(true);
        }
    }
}
