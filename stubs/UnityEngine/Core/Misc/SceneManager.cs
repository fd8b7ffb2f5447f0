// Stand-in for Unity: UnityEngine.SceneManagement.SceneManager. There are no scene files here: a scene
// load is logged and done at once (the objects the code creates itself are all there is).

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Debug.Log("SceneManager.LoadScene: " + sceneName);
        }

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
